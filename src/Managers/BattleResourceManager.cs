/*
 * Loads the assets the battle screens and popups need. Fixed-path sprites and prefabs come from
 * Unity Resources. Skill icons come from password-protected zip archives stored on the device.
 * Voice clips are picked at random, and monster position settings are parsed from JSON. Every
 * Resources lookup goes through Load<T>, which joins path segments with "/" and throws when
 * nothing is found, so callers get an exception rather than a null asset. A skill icon goes from
 * icon id to zero-padded file name, then to archive bytes from FileStorageManager, then to the
 * entry extracted by ReadEntry, and finally to a sprite built by CreateSkillIconSprite.
 */
using System;
using System.Linq;
using UnityEngine;
using Selririx.Framework;
using System.Collections.Generic;
using Selririx.Moefan.Models;
using Selririx.Moefan.Services;
using JsonFx.Json;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Managers
{
	public class BattleResourceManager : SingletonSelririxMonoBehaviour<BattleResourceManager>
    {
        /// <summary>
        /// Resources.Load returns null when no asset is at the path. This turns that case into a
        /// MissingReferenceException that names the path, so callers never receive null.
        /// </summary>
        private T Load<T>(string path) where T : UnityEngine.Object
        {
            var instance = Resources.Load<T>(path);
            if (instance == null)
            {
                throw new MissingReferenceException("Resource Not Found: " + path);
            }
            return instance;
        }

        /// <summary>
        /// Segments are joined by CatPath, e.g. ("Images", "UI2", "x") loads "Images/UI2/x". Inside
        /// this class, a call with a single string argument binds to the private overload instead,
        /// because C# prefers a non-params match.
        /// </summary>
        public T Load<T>(params string[] paths) where T : UnityEngine.Object
        {
            return Load<T>(CatPath(paths));
        }

        private string CatPath(params string[] paths)
        {
            return string.Join("/", paths);
        }

        /// <summary>
        /// Each known target type maps to a fixed sprite name under Images/UI2/Battle/Common. Any
        /// other value is logged with this component as context and then thrown, so it both shows
        /// in the console and stops the caller.
        /// </summary>
        public Sprite LoadSkillTargetIcon(SkillTargetType type)
        {
            string imageName;
            switch (type)
            {
                case SkillTargetType.Good: imageName = "target_skill_good_dither"; break;
                case SkillTargetType.Bad: imageName = "target_skill_bad_dither"; break;
                case SkillTargetType.Even: imageName = "target_skill_even_dither"; break;
                case SkillTargetType.NA: imageName = "target_skill_na_dither"; break;
                default:
                    var e = new InvalidOperationException("Unknown NormalTargetType to LoadNormalTargetIcon: " + type);
                    Debug.LogException(e, this);
                    throw e;
            }

            return Load<Sprite>(string.Format("Images/UI2/Battle/Common/{0}", imageName));
        }

        public Sprite LoadSkillIcon(UserSkill skill, bool mini = false)
        {
            return LoadSkillIcon(skill.skill, mini);
        }

        /// <summary>
        /// iconPattern is parsed with long.Parse. A null, empty or non-numeric pattern therefore
        /// throws before any file is read.
        /// </summary>
        public Sprite LoadSkillIcon(Skill skill, bool mini = false)
        {
            return LoadSkillIcon(long.Parse(skill.iconPattern), mini);
        }

        /// <summary>
        /// Reads, unzips and decodes on the calling thread, which is the synchronous counterpart of
        /// AnSyncLoadSkillIcon.
        /// </summary>
        public Sprite LoadSkillIcon(long skillIconId, bool mini = false)
        {
            var imageBytes = LoadSkillIconData(skillIconId, mini);
            return CreateSkillIconSprite(imageBytes);
        }

        /// <summary>
        /// The first delegate given to SimpleThreadManager.Request only reads and unzips the bytes.
        /// The second turns a non-null result into a sprite and passes it to callback. On a null
        /// result only a log line is written and callback is never invoked, so callers must not
        /// depend on being called back.
        /// </summary>
        public void AnSyncLoadSkillIcon(Skill skill, Action<Sprite> callback, bool mini = false)
        {
            ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(() => {
                var imageBytes = LoadSkillIconData(skill, mini);
                return imageBytes;
            }, (result) => {
                if (result != null) {
                    var imageBytes = (byte[])result;
                    var sprite = CreateSkillIconSprite(imageBytes);
                    callback(sprite);
                }
                else {
                    Debug.Log("ansync image icon read failed.");
                }
            });
        }

        private byte[] LoadSkillIconData(Skill skill, bool mini = false)
        {
            return LoadSkillIconData(long.Parse(skill.iconPattern), mini);
        }

        private byte[] LoadSkillIconData(long skillId, bool mini = false)
        {
            // "{0:d10}" pads the id to ten digits. For example, 42 with mini set gives entry name
            // "0000000042_mini", read from ".../ROOT/0000000042_mini_cmp.png" and extracted as
            // "0000000042_mini.png".
            var skillIdString = string.Format("{0:d10}", skillId);
            var basePath = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.SkillIcon);
            var entryName = skillIdString + "_" + (mini ? "mini" : "large");
            var cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(basePath + "/ROOT/" + entryName + "_cmp.png");
            var imageBytes = ReadEntry(cmpBytes, entryName + ".png");

            return imageBytes;
        }

        /// <summary>
        /// Builds a sprite from an ARGB4444 texture with a centred pivot, 108 pixels per unit and a
        /// tight mesh.
        /// </summary>
        private Sprite CreateSkillIconSprite(byte[] bytes)
        {
			return SpriteUtil.CreateSpriteFromPngBytes(
                bytes,
                TextureFormat.ARGB4444,
                new Vector2(0.5f, 0.5f),
                108,
                SpriteMeshType.Tight);
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            // Uses the shared CompressPassword and passes 1048576, the same value
            // CookingResourceManager names ReadBufferSize. An undefined Option means the entry is
            // absent, and that becomes an IOException naming it.
            var data = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, 1048576);
            if(!data.IsDefined())
            {
                throw new System.IO.IOException("zip entry not found. ReadEntry: " + entryName);
            }
            return data.Get();
        }

        /// <summary>
        /// The element's ToString text is used unchanged as the file name; forBattle only switches
        /// to the Battle subfolder.
        /// </summary>
        public Sprite LoadElementIcon(Element element, bool forBattle = false)
        {
            if (forBattle)
            {
                return Load<Sprite>(string.Format("Images/UI2/Battle/Element/Battle/{0}", element));
            }
            else
            {
                return Load<Sprite>(string.Format("Images/UI2/Battle/Element/{0}", element));
            }
        }

        public Sprite LoadElementFrame(Element element)
        {
            // The element name is lowercased before it is inserted, so the enum's casing does not
            // have to match the asset file names.
            return Load<Sprite>(string.Format("Images/UI2/Battle/Element/Circle/player_frame1_{0}_dither", element.ToString().ToLower()));
        }

        public GameObject LoadBattleEffect(string effectPattern)
        {
            return Load<GameObject>(string.Format("Prefabs/Battle/Effect/{0}", effectPattern));
        }

        public GameObject LoadEnemyLayout(int monsterCount)
        {
            // The layout prefab is chosen by monster count. A count with no matching layout_N
            // prefab throws through Load.
            return Load<GameObject>(string.Format("Prefabs/Battle/Layout/layout_{0}", monsterCount));
        }

        public GameObject LoadEnemyObject(EnemyLayoutSetting.EnemySize size)
        {
            var path = "Prefabs/Battle/Layout/Enemy/{0}Enemy".Formats(size);
            return Load<GameObject>(path);
        }

        public Sprite LoadMonsterStatusIcon(long iconImageId)
        {
            // D3 pads the id to at least three digits: 7 becomes monster_status_icon_007, and ids
            // above 999 print in full.
            return Load<Sprite>(string.Format("Images/UI2/Battle/MonsterStatusIcon/monster_status_icon_{0:D3}", iconImageId));
        }

        public Sprite LoadTreasureBox(int rarity)
        {
            // Super rare is checked first, so it wins over rare. Any rarity that neither check
            // accepts gets the normal box.
            if (Monster.IsSuperRareRarity(rarity))
            {
                return Load<Sprite>("Images/UI2/Common/treasure_box_sr_dither");
            }

            if (Monster.IsRareRarity(rarity))
            {
                return Load<Sprite>("Images/UI2/Common/treasure_box_r_dither");
            }

            return Load<Sprite>("Images/UI2/Common/treasure_box_n_dither");
        }
        public Sprite LoadTreasureFoodBox(int rarity)
        {
            // Same cascade as LoadTreasureBox. The super rare test uses Food.IsSuperRareRarity and
            // the rare test uses Monster.IsRareRarity.
            if (Food.IsSuperRareRarity(rarity))
            {
                return Load<Sprite>("Images/UI2/Common/treasure_food_box_sr_dither");
            }

            if (Monster.IsRareRarity(rarity))
            {
                return Load<Sprite>("Images/UI2/Common/treasure_food_box_r_dither");
            }

            return Load<Sprite>("Images/UI2/Common/treasure_food_box_n_dither");
        }

        public void PlayVoice(long id, List<VoiceType> voiceTypes)
        {
            // Tries voice types in random order without replacement until one has a clip, and
            // plays only that one. If every type lacks a clip, nothing plays and nothing is
            // reported.
            while (voiceTypes.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so the index is
                // always within the list.
                var index = UnityEngine.Random.Range(0, voiceTypes.Count);
                VoiceType voiceType = voiceTypes[index];

                var voice = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(id, voiceType);
                if (voice != null)
                {
                    AudioManager.PlayForVoice(voice);
                    break;
                }

                // Drops every entry equal to the failed type, so duplicates are not retried. The
                // list gets shorter on each pass, which ends the loop. Example: [A, B] with B
                // picked and missing leaves [A], which is tried next.
                voiceTypes = voiceTypes.Filter(l => l != voiceType);
            }
        }

        public void PlayMultiMonsterVoice(List<long> ids, VoiceType voiceType)
        {
            // Same selection as PlayVoice, but here the monster ids are drawn at random for one
            // fixed voice type.
            while (ids.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, ids.Count);
                long id = ids[index];

                var voice = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(id, voiceType);
                if (voice != null)
                {
                    AudioManager.PlayForVoice(voice);
                    break;
                }

                ids = ids.Filter(l => l != id);
            }
        }

        public MonsterPosition LoadMonsterPosition(long battleMonsterId)
        {
            // The short cut-in, large cut-in and battle-result settings are read as required
            // strings. The pose setting is an Option and is deserialized only when present, so a
            // monster without one gets an empty mp.mbp instead of an error.
            string sSetting = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadShortCutInSetting(battleMonsterId);
            string lSetting = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLargeCutInSetting(battleMonsterId);
            string brSetting = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleResultSetting(battleMonsterId);
			Option<string> bpSettingOption = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattlePoseSetting(battleMonsterId);

			var sMpr = JsonReader.Deserialize<MonsterPositionRect>(sSetting);
			var lMpr = JsonReader.Deserialize<MonsterPositionRect>(lSetting);
			var brMpr = JsonReader.Deserialize<MonsterPositionRect>(brSetting);
			var bpMprOption = bpSettingOption.Map (bp => JsonReader.Deserialize<MonsterPositionRect>(bp));

            var mp = new MonsterPosition();
            mp.l = lMpr;
            mp.s = sMpr;
            mp.br = brMpr;
            mp.mbp = bpMprOption;

            return mp;
        }

		public Sprite LoadPopupWindowActionButton(PopupWindowActionType type)
		{
			string imageName;
			// OK, Enhancement and Evolution share the ok image, and both summon types share the
			// summon image. Unmapped values are logged and thrown, as in LoadSkillTargetIcon.
			switch (type) {
				case PopupWindowActionType.OK: imageName = "popup_button_ok_dither"; break;
				case PopupWindowActionType.Cancel: imageName = "popup_button_cancel_dither"; break;
				case PopupWindowActionType.Yes: imageName = "popup_button_yes_dither"; break;
				case PopupWindowActionType.No: imageName = "popup_button_no_dither"; break;
				case PopupWindowActionType.AppStore: imageName = "popup_button_app_store_dither"; break;
				case PopupWindowActionType.OfficialSite: imageName = "popup_button_official_site_dither"; break;
				case PopupWindowActionType.PremiumSummon: imageName = "popup_button_summon_dither"; break;
				case PopupWindowActionType.Summon: imageName = "popup_button_summon_dither"; break;
				case PopupWindowActionType.Enhancement: imageName = "popup_button_ok_dither"; break;
				case PopupWindowActionType.Evolution: imageName = "popup_button_ok_dither"; break;
				default:
					var e = new InvalidOperationException("Unknown PopupWindowActionType to LoadPopupWindowActionButton: " + type);
					Debug.LogException(e, this);
					throw e;
			}
			return Load<Sprite>(string.Format("Images/UI2/PopupWindow/{0}", imageName));
		}
	}
}
