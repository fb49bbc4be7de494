// Stand-in for UnityEngine.RectTransform (engine UI): a Transform whose anchored position is its local x, y.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The Transform of a UI object; anchors are taken at the parent's centre.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Core hook: makes go's Transform a RectTransform (as AddComponent&lt;RectTransform&gt; does in the engine), keeping its
        /// parent, children, place and position among its siblings. Returns the RectTransform.
        /// </summary>
        internal static RectTransform Install(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform r) return r;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
            old.m_Children.Clear();
            old.m_Parent = null;
            go.m_Components[0] = rt;
            old.m_GameObject = null;
            old.m_Destroyed = true;
            return rt;
        }
    }
}
