/*
 * Whenever this object is enabled, it makes the serialized default control the EventSystem's
 * selected object and runs that control's own selection handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ElroMex
{
    public class DefaultMenuOption : MonoBehaviour
    {
        [SerializeField]
        private Selectable m_DefaultOption;

        void OnEnable()
        {
            EventSystem.current.SetSelectedGameObject(m_DefaultOption.gameObject);
            m_DefaultOption.Select();
            m_DefaultOption.OnSelect(null);
        }
    }
}
