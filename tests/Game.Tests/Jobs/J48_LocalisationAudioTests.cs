using System.Globalization;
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
            // A German machine.
            CultureInfo machine = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                HomeScene.Enter();
                Assert.Equal("de", LanguageTextManager.CurSystemLang);
                GangnamPopupController popup = HomeScene.Add<GangnamPopupController>();
                EngineHost.RunFrame();

                // The labels come from data/LanguageText.json when the screen starts: it holds English only, so its first.
                Assert.Equal("OK", popup._okButton.Text);
                Assert.Equal("Dance to stun all enemies around you.", popup._descText.Text);

                // A button's click sound is one of data/SoundClipList_Sfx.json, played on a free channel.
                AudioSource channel = SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
                Assert.Equal("ui_button_normal01", channel.clip.name);
                Assert.Same(channel, SoundManager.Instance.PlaySoundEffect("ui_button_normal01"));

                // HOME's music streams StreamingAssets/map_full.mp3 onto the music channel (added last) without error.
                AudioSource music = SoundManager.Instance.GetComponents<AudioSource>().Last();
                HomeScene.RunUntil(() => music.clip != null && music.clip.isReadyToPlay);
                Assert.True(music.clip != null && music.clip.isReadyToPlay);
            }
            finally
            {
                CultureInfo.CurrentUICulture = machine;
            }
        }
    }
}
