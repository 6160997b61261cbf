/*
 * Lists which dragged object types this UI area accepts as a drop target.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropZone : MonoBehaviour
{
    public List<DragDropObjectType> DropList;
}
