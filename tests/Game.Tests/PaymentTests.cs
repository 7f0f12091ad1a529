/*
 * Drives the magic stone purchase flow, which is reached from the global menu's stone button. The
 * flow passes an age-bracket popup, then the pack list, then a purchase. Buy sets GoogleIAB's
 * test-only purchase result before tapping a pack, so the tap completes with that order. The
 * server then accepts the receipt only while GameServerState.TestOnlyReceiptValid is set.
 * Assertions read both the server Player.Stone and the client wallet, so a grant has to reach both
 * sides.
 */
using GameServer;
using Prime31;
using Selririx.Moefan.Controllers.Payment;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PaymentTests : SignedInTest
	{
		// the global menu's magic-stone button, then the age bracket
		void OpenPaymentWindow()
		{
			SignInToGacha();
			Host.Execute("tap GlobalMenuController.OnAddMagicalStoneButtonDown");
			// The popup appears only while no usable-money limitation is stored; picking a bracket
			// stores one, which is why the second open in AgeBracketIsAskedOnceARun skips it.
			Assert.Contains("あなたの年齢確認", Host.Show());
			Host.Execute("tap PaymentAgeConfirmController.OnTap20toXX");
			Host.Settle();
		}

		[Fact]
		public void FundSettlementNoticeOpensFromTheAgePopup()
		{
			SignInToGacha();
			Host.Execute("tap GlobalMenuController.OnAddMagicalStoneButtonDown");
			Host.Execute("tap PaymentAgeConfirmController.OnTapFundSettlement");
			Assert.Contains("tipsText: 前払式支払手段について", Host.Execute("show"));
			Host.Execute("tap HelpWindowController.OnClose");
			// Closing the notice returns to the age popup rather than closing the whole flow.
			Assert.Contains("あなたの年齢確認", Host.Execute("show"));
		}

		[Fact]
		public void AgeBracketIsAskedOnceARun()
		{
			OpenPaymentWindow();
			Assert.True(MemoryStorageManager.Instance.Load<Option<long>>(MemoryStorageManager.StorageKey.UsableMoneyLimitation).IsDefined());
			Host.Execute("tap PaymentWindowController.OnClose");
			Host.Execute("tap GlobalMenuController.OnAddMagicalStoneButtonDown");
			Assert.DoesNotContain("あなたの年齢確認", Host.Execute("show"));
			Assert.NotNull(Object.FindObjectOfType<PaymentWindowController>());
		}

		[Fact]
		public void ListsTheStonePacksAndCloses()
		{
			OpenPaymentWindow();
			var show = Host.Show();
			Assert.Contains("amountText: 10", show);
			Assert.Contains("descriptionText: 魔鉱石60個（おトク）", show);
			Host.Execute("tap PaymentWindowController.OnClose");
			Host.Settle();
			Assert.Null(Object.FindObjectOfType<PaymentWindowController>());
		}

		[Fact]
		public void BuyingAPackEndsUnpaidAndAddsNoStones()
		{
			OpenPaymentWindow();
			// No purchase result is set here, so the purchase ends cancelled and no stones are
			// added anywhere.
			Host.Execute("tap PaymentItemController.OnTap");
			Assert.Contains("購入がキャンセルされました。", Host.Execute("show"));
			Assert.Equal(0, Player.Stone);
			Assert.Equal(0, UserDataManager.Instance.CurrentUser.wallet.stone);
		}

		[Fact]
		public void OfferWallItemEarnsNothing()
		{
			OpenPaymentWindow();
			var window = Object.FindObjectOfType<PaymentWindowController>();
			// The first child of the pack list is clicked directly. The wait gives its information
			// request time to fail before the error text is checked.
			window.paymentListContainerObject.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
			Host.Execute("wait 25");
			Assert.Contains("情報の取得に失敗しました。", Host.Show());
			Assert.Equal(0, Player.Stone);
		}

		void Buy(string orderId)
		{
			OpenPaymentWindow();
			GoogleIAB.TestOnlyPurchaseResult = new GooglePurchase { orderId = orderId, signature = "test",
				originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"stone_10\"}" };
			Host.Execute("tap PaymentItemController.OnTap");
		}

		[Fact]
		public void PaidBranchSetByTheTestAddsThePacksStones()
		{
			// The flag is static, so finally resets it even if the assertion throws; otherwise
			// later tests would find receipts accepted.
			GameServerState.TestOnlyReceiptValid = true;
			try {
				Buy("GPA.test-1");
				Assert.Contains("購入が完了しました。", Host.Execute("show"));
			} finally {
				GameServerState.TestOnlyReceiptValid = false;
			}
			// The stones are checked after the finally block, so they were granted while the flag
			// was set.
			Assert.Equal(10, Player.Stone);
			Assert.Equal(10, UserDataManager.Instance.CurrentUser.wallet.stone);
		}

		// the server verifies the receipt: a made-up one (the store stand-in paid, nothing the server trusts) is refused
		[Fact]
		public void AMadeUpReceiptIsRefused()
		{
			Buy("GPA.made-up");
			Assert.Contains("購入に失敗しました。", Host.Execute("show"));
			Assert.Equal(0, Player.Stone);
			GoogleIAB.consumeProduct("stone_10"); // the store would offer the unconsumed purchase again; the next test starts without it
		}
	}
}
