/*
 * Linked list used as a stack with a size cap: the first node is the top, and a push past the cap
 * drops the last, oldest node. With the default cap of 20, the 21st push discards the earliest
 * entry.
 */
using System.Collections.Generic;
 
public class LimitedSizeStack<T> : LinkedList<T>
{
    private int maxSize;
 
    public LimitedSizeStack()
    {
        maxSize = 20;
    }
    public LimitedSizeStack(int maxSize)
    {
        this.maxSize = maxSize;
    }

    public void ResizeStack(int maxSize)
	{
		this.maxSize = maxSize;
		while(Count > maxSize)
		{
             RemoveLast();
        }
	}
 
    public void Push(T item)
    {
        AddFirst(item);
        if (Count > maxSize)
        {
             RemoveLast();
        }
    }
 
    public T Pop()
    {
        // An empty stack has no First node and fails here, so callers check Count first.
        T item = First.Value;
        RemoveFirst();
        return item;
    }
}
