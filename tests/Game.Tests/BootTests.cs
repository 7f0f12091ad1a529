/*
 * Boots into Title and checks that Boot left a TitleCallVoice under TitleCallVoiceId in
 * MemoryStorageManager, and that this voice is present and the default one.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Boot;
using Selririx.Moefan.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void BootStoresTitleCallVoiceAndLoadsTitle()
		{
			Engine.LoadScene("Boot");
			RunUntilScene("Title");
			var voice = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<TitleCallVoice>(MemoryStorageManager.StorageKey.TitleCallVoiceId);
			Assert.True(voice.IsDefined());
			Assert.True(voice.Get().IsDefault());
		}
	}
}
