// Stands in for Unity's EventSystem: the current one, the selected object, and raycasts answered by the object the host says the pointer is over.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject m_Selected, m_PointerOver;

        public GameObject currentSelectedGameObject => m_Selected;

        public void SetPointerOver(GameObject go) => m_PointerOver = go;

        protected override void OnEnable() => current = this;

        protected override void OnDisable() { if (current == this) current = null; }

        /// <summary>
        /// Unity sends OnDeselect to the previously selected object, but this stub does not.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_Selected) return;
            m_Selected = selected;
            if (selected == null) return;
            var data = new BaseEventData(this);
            foreach (var handler in selected.GetComponents<ISelectHandler>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                try { handler.OnSelect(data); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>
        /// This stub gives the set object and its parents, where Unity asks its raycasters for
        /// hits.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            for (var t = m_PointerOver != null ? m_PointerOver.transform : null; t != null; t = t.parent)
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }
    }
}
