using System.Linq;
using ElroMex;
using Example;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Music and menu widgets as the scenes use them.</summary>
    public class PresentationTests
    {
        [Fact]
        public void FirstMusicManagerPlaysItsEventOnceAndLaterCopiesGo()
        {
            EngineLoop.Reset();
            RuntimeManager.ResetState();
            GameObject first = new GameObject("Music");
            first.SetActive(false);
            first.AddComponent<MusicManager>().Music = "event:/Music/Theme";
            first.SetActive(true);
            GameObject second = new GameObject("Music copy");
            second.SetActive(false);
            second.AddComponent<MusicManager>().Music = "event:/Music/Theme";
            second.SetActive(true);
            MusicManager.MusicPower = 0.5f;
            EngineLoop.RunFrame();

            Assert.Single(RuntimeManager.Instances, i => i.Path == "event:/Music/Theme" && i.IsPlaying);
            Assert.Equal(0.5f, MusicManager.MusicPower);
            Assert.True(first != null);
            Assert.True(second == null);
        }

        [Fact]
        public void AdvancedButtonRaisesItsSelectAndDeselectEventsAndMenusSelectTheirDefault()
        {
            EngineLoop.Reset();
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject menu = new GameObject("Menu");
            menu.SetActive(false);
            menu.AddComponent<Image>();
            AdvancedButton first = menu.AddComponent<AdvancedButton>();
            AdvancedButton other = new GameObject("Other", typeof(Image), typeof(AdvancedButton)).GetComponent<AdvancedButton>();
            int selected = 0, deselected = 0;
            UnityEvent onSelect = new UnityEvent(), onDeselect = new UnityEvent();
            onSelect.AddListener(() => selected++);
            onDeselect.AddListener(() => deselected++);
            Designer.Set(first, "m_OnSelectEvent", onSelect);
            Designer.Set(first, "m_OnDeselectEvent", onDeselect);
            Designer.Set(menu.AddComponent<DefaultMenuOption>(), "m_DefaultOption", first);

            menu.SetActive(true);
            Assert.Same(menu, EventSystem.current.currentSelectedGameObject);
            Assert.True(selected >= 1);
            EventSystem.current.SetSelectedGameObject(other.gameObject);
            Assert.Equal(1, deselected);
        }
    }
}
