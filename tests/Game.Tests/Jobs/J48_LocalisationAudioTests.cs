using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J48_LocalisationAudioTests : GameTest
    {
        [Fact]
        public void AScreenShowsItsLabelsInTheTextTablesWordsAndItsButtonsClick()
        {
            HomeScene.Enter();
            GangnamPopupController popup = HomeScene.Add<GangnamPopupController>();
            EngineHost.RunFrame();

            // The labels come from data/LanguageText.json when the screen starts.
            Assert.Equal("OK", popup._okButton.Text);
            Assert.Equal("Dance to stun all enemies around you.", popup._descText.Text);

            // A button's click sound is one of data/SoundClipList_Sfx.json, played on a free channel.
            AudioSource channel = SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            Assert.Equal("ui_button_normal01", channel.clip.name);
            Assert.Same(channel, SoundManager.Instance.PlaySoundEffect("ui_button_normal01"));
        }
    }
}
