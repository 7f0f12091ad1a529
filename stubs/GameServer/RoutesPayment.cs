// Stand-in for the game server's Google Play payment routes (not rebuilt): the stone packs, purchase start and finish.
// Finish refuses every store receipt (its signature can't be verified here) unless a test's own call sets
// GameServerState.TestOnlyReceiptValid; then it grants a pack's stones only for a purchase this account started and whose
// order was not granted before.
// Also the help categories (the fund-settlement notice the age popup opens is one).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapPayment(WebApplication app)
        {
            Api(app, "GET", "help/", false, (p, f, r) => Json(r, new { entry = Master.List("help") }));
            Api(app, "GET", "android/items", true, (p, f, r) => Json(r, new { entry = Master.List("paymentItems") }));
            Api(app, "POST", "android/purchase/start", true, (p, f, r) =>
            {
                if (!Master.Items("paymentItems").Any(i => (string)i["productId"] == f["productId"]))
                    return Bad("product_not_found");
                var payload = NewToken();
                p.PaymentPayloads[payload] = f["productId"];
                return Json(r, new { entry = new { payload } });
            });
            Api(app, "POST", "android/purchase/finish", true, (p, f, r) =>
            {
                string orderId, productId, payload;
                try
                {
                    var data = JsonDocument.Parse(f["purchaseData"].ToString()).RootElement;
                    orderId = data.GetProperty("orderId").GetString();
                    productId = data.GetProperty("productId").GetString();
                    payload = data.TryGetProperty("developerPayload", out var d) ? d.GetString() : null;
                }
                catch (Exception) { return Bad("order_verify_failed"); }
                if (!GameServerState.TestOnlyReceiptValid)
                    return Bad("order_verify_failed");
                if (p.PaymentOrders.Contains(orderId))
                    return Bad("already_purchased");
                var item = Master.Items("paymentItems").FirstOrDefault(i => (string)i["productId"] == productId);
                if (item == null)
                    return Bad("product_not_found");
                // the purchase must be one this account started: its payload, or else any open start of this product
                payload = payload != null && p.PaymentPayloads.GetValueOrDefault(payload) == productId ? payload
                    : p.PaymentPayloads.FirstOrDefault(x => payload == null && x.Value == productId).Key;
                if (payload == null)
                    return Bad("order_verify_failed");
                p.PaymentPayloads.Remove(payload);
                p.PaymentOrders.Add(orderId);
                p.Stone += Convert.ToInt64(item["coin"]);
                return Json(r, new { entry = User(p) });
            });
        }
    }
}
