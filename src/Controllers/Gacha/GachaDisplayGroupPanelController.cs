/*
 * Sets up one gacha banner panel from a display group's gachas and its banner. Initialize stores
 * the inputs, loads configuration, sets the close-time countdown, loads the banner sprite and
 * wires up to three exec buttons. It hides the whole panel when there are no gachas or no sprite.
 * Each exec button raises the supplied onExecGacha callback with its gacha and the shared banner.
 * The line-up, detail and rate taps reuse the stored display group and display time to request or
 * open server pages, and the line-up window calls onExecLineUp when opened and onCloseLineUp when
 * closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Entities = Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Controllers.Gacha
{
	public class GachaDisplayGroupPanelController : SelririxMonoBehaviour
	{
		public Image bannerImage;
		public Button execButtonForPaidStone;
		public Button execButtonLeft;
		public Button execButtonRight;
		public Sprite execSpriteForCount1;
		public Sprite execSpriteForCount10;
		public Sprite execSpriteForPaidStone;
		public Sprite execSpriteForStepUp;
		public Text execButtonTextForStepUp;

		public GameObject closeRemainingAreaObject;
		public Text closeRemainingText;

		public Button gachaDetailButton;

		public GameObject gachaLineUpWindowPrefab;

		private string displayGroup;
		private List<Entities.Gacha> gachas;
		private Entities.Banner banner;
		private Action<Entities.Gacha, Entities.Banner> onExecGacha;
		private Action onExecLineUp;
		private Action onCloseLineUp;
		private long displayTime;
		private bool countdownVisibility;

		private Entities.Configuration configuration;

		public void Initialize(
			string displayGroup,
			List<Entities.Gacha> gachas,
			Entities.Banner banner,
			Action<Entities.Gacha, Entities.Banner> onExecGacha,
			Action onExecLineUp,
			Action onCloseLineUp,
			long displayTime,
			bool countdownVisibility
		) {
			// An empty group hides the panel and leaves every field unassigned, including banner,
			// so the tap handlers and GetBannerId must not run on such a panel.
			if (gachas.Count <= 0) {
				gameObject.SetActive(false);
				return;
			}

			this.displayGroup = displayGroup;
			this.gachas = gachas;
			this.banner = banner;
			this.onExecGacha = onExecGacha;
			this.onExecLineUp = onExecLineUp;
			this.onCloseLineUp = onCloseLineUp;
			this.displayTime = displayTime;
			this.countdownVisibility = countdownVisibility;

			var configurationDao = new ConfigurationDao();
			configuration = configurationDao.LoadOrException();

			// This runs before the sprite check, so the countdown area is already set even when
			// the panel is then hidden for a missing sprite.
			UpdateRemainTimeForCloseTime(banner.CloseTime);

			var bannerDownloadService = new BannerDownloadService(new BannerDao());
			var bannerSprite = bannerDownloadService.LoadSprite(
				banner.id,
				banner.GetCategory()
			);
			// Without a loaded banner sprite the panel is hidden, and no exec button gets wired.
			if (!bannerSprite.IsDefined()) {
				gameObject.SetActive(false);
				return;
			}
			bannerImage.overrideSprite = bannerSprite.Get();

			// Non-PaidStoneOnce gachas are counted so the first goes to the left button and the
			// second to the right; a third or later one gets no button and is skipped, while
			// PaidStoneOnce gachas always use the paid-stone button.
			var countNotPaidStoneOnce = 0;
			gachas.ForEach(g => {
				Button execButton = null;
				if (g.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce) {
					execButton = execButtonForPaidStone;
				} else {
					if (countNotPaidStoneOnce == 0) {
						execButton = execButtonLeft;
					}
					else if (countNotPaidStoneOnce == 1) {
						execButton = execButtonRight;
					}
					countNotPaidStoneOnce ++;
				}

				if (execButton != null) {
					execButton.gameObject.SetActive(true);
					execButton.image.overrideSprite = SelectButtonSprite(g);
					SetButtonRect(execButton, g);
					SetExecStepUpButtonText(g);
					SetEventForButton(execButton, g);

					// The button stays visible but is disabled when the trade pattern cannot be
					// executed today.
					if (! g.tradePatternType.executableToday) {
						execButton.interactable = false;
					}
				}
			});

			// Before release the detail button is hidden whatever the banner's action is.
			if (! configuration.released) {
				gachaDetailButton.gameObject.SetActive(false);
				return;
			}

			gachaDetailButton.gameObject.SetActive(banner.action != null);

		}

		/// <summary>
		/// Step-up gachas get a fixed width of 450 and keep the prefab's height.
		/// </summary>
		private void SetButtonRect(Button button, Entities.Gacha gacha) {
			if (gacha.step > 0) {
				var rect = button.GetComponent<RectTransform>();
				rect.sizeDelta = new Vector2(450, rect.sizeDelta.y);
			}
		}

		/// <summary>
		/// Every step-up gacha writes to the one shared label, so with several of them the last one
		/// processed sets the text.
		/// </summary>
		private void SetExecStepUpButtonText(Entities.Gacha gacha) {
			if (gacha.step > 0) {
				execButtonTextForStepUp.text = "ステップ{0}ガチャる".Formats(gacha.step);
			}
		}

		private void SetEventForButton(Button button, Entities.Gacha gacha) {
			button.onClick.AddListener(() => {
				if (onExecGacha != null) {
					onExecGacha(gacha, banner);
				}
			});
		}

		private Sprite SelectButtonSprite(Entities.Gacha gacha) {
			if (gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce) {
				return execSpriteForPaidStone;
			}
			else if (gacha.step > 0) {
				return execSpriteForStepUp;
			}
			else if (gacha.drawingCount == 1) {
				return execSpriteForCount1;
			}
			return execSpriteForCount10;
		}

		/// <summary>
		/// Fetches the group's line-up for the display time behind a loading indicator; only once
		/// the response arrives is the overlay opened, onExecLineUp called and the monster list
		/// handed over, and closing the window calls onCloseLineUp.
		/// </summary>
		public void OnTapLineUpButton() {
			new GachaLineUpApiRequest(displayGroup, displayTime) {
				ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<Entities.Monster>>(res => {
					var monsters = res.GetApiResponse().Data;

					var overlay = GlobalMenuManager.Instance.OpenOverlay<GachaLineUpWindowController>(gachaLineUpWindowPrefab);
					onExecLineUp();
					overlay.Initialize(monsters.entry);
					overlay.onCloseListener = () => onCloseLineUp();
				})
			}.Send();
		}

		/// <summary>
		/// Only a WebView banner whose action value is Notice is handled, by opening its URL
		/// resolved against the API host; any other case throws InvalidOperationException.
		/// </summary>
		public void OnTapDetailButton() {
			if (banner.GetAction() != Entities.Banner.Action.WebView) {
				throw new System.InvalidOperationException();
			}

			var actionValue = banner.GetActionValue();
			switch (actionValue.GetName()) {
			case Entities.Banner.ActionValue.Name.Notice:
				var url = GlobalSetting.Api.HostWithPath(actionValue.url);
				GlobalMenuManager.Instance.OpenNotice(url.AbsoluteUri);
				break;
			default:
				throw new System.InvalidOperationException();
			}
		}

		public void OnTapGachaRateButton() {
			var url = GlobalSetting.Api.HostWithPath(
				"gachas/{0}/lineUpRates/{1}".Formats(displayGroup, displayTime)
			);
			GlobalMenuManager.Instance.OpenNotice(url.AbsoluteUri);
		}

		private void UpdateRemainTimeForCloseTime(DateTime closeTime) {
			var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// displayTime is read as milliseconds since the Unix epoch, because one millisecond is
			// 10000 ticks; for example, 1000 adds 10,000,000 ticks, which is one second.
			var displayDateTime = new DateTime(unixEpoch.Ticks + Convert.ToInt64(displayTime) * 10000, DateTimeKind.Utc);

			// The display time is moved 9 hours forward before it is subtracted from closeTime.
			var diffTime = closeTime - displayDateTime.AddHours(9);
			UpdateRemainTime(diffTime);
		}

		/// <summary>
		/// The label uses the largest nonzero unit of the span. For example, 1 day 5 hours shows
		/// days and 0 days 3 hours shows hours, while a span of 99 days or more, or exactly zero,
		/// hides the area.
		/// </summary>
		private void UpdateRemainTime(TimeSpan diffTime) {
			if (! countdownVisibility) {
	            closeRemainingAreaObject.SetActive(false);
				return;
			}

            var labelText = string.Empty;
            if (diffTime.Days != 0) {
				if (diffTime.Days >= 99) {
					closeRemainingAreaObject.SetActive(false);
					return;
				}
	            closeRemainingAreaObject.SetActive(true);
                labelText = "販売期間あと{0}日".Formats(diffTime.Days);
            }
			else if (diffTime.Hours != 0) {
                closeRemainingAreaObject.SetActive(true);
                labelText = "販売期間あと{0}時間".Formats(diffTime.Hours);
            }
			else if (diffTime.Minutes != 0) {
                closeRemainingAreaObject.SetActive(true);
                labelText =  "販売期間あと{0}分".Formats(diffTime.Minutes);
            }
            else if (diffTime.Seconds != 0) {
                closeRemainingAreaObject.SetActive(true);
                labelText =  "販売期間あと{0}分".Formats(1);
            }
            else {
                closeRemainingAreaObject.SetActive(false);
				return;
            }

			closeRemainingText.text = labelText;
		}

		/// <summary>
		/// The parent uses this to find the panel of the last drawn banner.
		/// </summary>
		public long GetBannerId() {
			return banner.id;
		}
	}
}
