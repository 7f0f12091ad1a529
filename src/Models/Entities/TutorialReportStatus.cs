/*
 * Builds a tutorial progress report whose status text is the name of one ReportStatus step.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TutorialReportStatus
    {
        public enum ReportStatus
        {
            FirstDownloadStart,         // 初回ダウンロード開始
            FirstDownloadFinish,        // 初回ダウンロード終了
            TutorialStart,              // チュートリアル開始
            FirstBattleEnded,           // 初戦闘終了
            FirstBattleAfterStoryEnded, // 初戦闘後ストーリー終了
            SecondBattleEnded,          // 2戦目戦闘終了
            ThirdBattleEnded,           // 3戦目戦闘終了
            GachaDrawEnded,             // ガチャ終了
            TutorialFinish,             // チュートリアル終了
            End,                        // 完了
            MonsterSelectEnded,         // 可愛い娘ガチャ終了
            AllFinish,
        }

        /// <summary>
        /// Holds the member name written by Create, not the enum's number.
        /// </summary>
        public string status;

        public static TutorialReportStatus Create(ReportStatus status)
        {
            // Sets only status: ReportStatus.TutorialStart gives status "TutorialStart".
            var retval = new TutorialReportStatus();
            retval.status = status.ToString();
            return retval;
        }
    }
}
