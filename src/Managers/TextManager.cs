/*
 * Turns request failures and server error codes into Japanese messages shown to the player, and
 * holds the title and body text for the data-repair prompt. Both lookup methods are static and
 * return a message for every input, falling back to a generic message that includes the
 * unrecognised value.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers {
    public class TextManager : ApplicationSelririxMonoBehaviour<TextManager> {

        /// <summary>
        /// Element 0 is the dialog title and element 1 the body, whose warning part is wrapped in a
        /// red rich-text color tag.
        /// </summary>
        public static readonly string[] ResourceDownloadRepair = {
            "データ修復",
            "保存されたリソースファイルを一旦削除して、再度ダウンロードを行います。\n" +
            "プレイ中にエラーや強制終了が頻発するなど、\n保存されたデータの破損が考えられる場合に行ってください。\n" + 
            "<color=#ff0000ff>ゲームのプレイデータは消えません。\n削除されたデータを" +
            "再ダウンロードするため、大容量の通信が発生します。\n" + 
            "Wi-Fi環境での通信をお勧めします。</color>\nデータの修復を行いますか？"
        };
        /// <summary>
        /// ConnectionTimedOut and TimedOut share one message; any other value falls to the default,
        /// which appends the enum name.
        /// </summary>
        public static string GetTextByRequestError(RequestError error) {
            switch (error) {
                case RequestError.Error:
                    return "通信エラーが発生しました。\n電波状況の良い場所で再試行してください。";
                case RequestError.Aborted:
                    return "エラーが発生しました。";
                case RequestError.ConnectionTimedOut:
                    return "サーバとの接続がタイムアウトしました。\n電波状況の良い場所で再試行してください。";
                case RequestError.TimedOut:
                    return "サーバとの接続がタイムアウトしました。\n電波状況の良い場所で再試行してください。";
                case RequestError.OffLine:
                    return "現在オフライン状態です。\n電波状況の良い場所で再試行してください。";
                default:
                    return "エラーが発生しました。reason[" + error + "]";
            }
        }

        /// <summary>
        /// Matches exact, case-sensitive code strings; a null code matches no case and reaches the
        /// generic message with nothing appended.
        /// </summary>
        public static string GetTextByErrorCode(string code) {
            Debug.Log("code :: " + code);

            switch (code) {
                case "invalid_request":             // 値が不正
                    return "エラーが発生しました。";

                case "invalid_grant":               // 値が不正
                    // For invalid_grant, the stored account is loaded so its username can be shown
                    // as the code to quote to support; without an account, the shorter message is
                    // returned.
                    var account = new AccountDao().Load();
                    if (account.IsDefined()) {
                        var username = account.Get().username;
                        return "認証に失敗しました。\nサポートまでお問い合わせください。\n(お問い合わせの際には下記のコードをお伝えください。)\n\n{0}".Formats(username);
                    } else {
                        return "認証に失敗しました。\nサポートまでお問い合わせください。";
                    }

                // Both token codes share the session-expired message.
                case "expired_token":               // 失効しているトークン
                case "invalid_token":               // 値が不正
                    return "セッションが切れました。\nタイトルに戻ります。";

                case "unsupported_app_version":     // アプリのバージョンが不正
                    return "アプリが更新されています。\nバージョンアップをしてください。";

                // The resource-version and master-version codes return the same text.
                case "unsupported_resource_version":// アセットバージョンのバージョンが不正
                    return "データが更新されています。\n更新を行うため、タイトルに戻ります。";
                    
                case "unsupported_master_version":  // マスターバージョンのバージョンが不正
                    return "データが更新されています。\n更新を行うため、タイトルに戻ります。";
            }

            // Unknown codes end up here, with the raw code shown on a second line.
            return "エラーが発生しました。\n" + code;
        }
    }
}
