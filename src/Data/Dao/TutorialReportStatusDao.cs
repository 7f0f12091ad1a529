/*
 * Records which tutorial report steps have been marked, as a list of status names stored as
 * strings.
 */
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Data.Dao
{
	public class TutorialReportStatusDao : DaoListBase<TutorialReportStatus>
	{
		public TutorialReportStatusDao() : base("TutorialReportStatus.dat"){}

		/// <summary>
		/// Once End is stored, every further mark is refused.
		/// </summary>
		public bool IsAllMarked() { return IsMarked(TutorialReportStatus.ReportStatus.End); }
		
		public bool IsMarked(TutorialReportStatus.ReportStatus reportStatus)
		{
			// Compares the stored string with the enum member's name, so renaming a member stops
			// older entries from matching.
			var find = SelectAll().Find(l => l.status == reportStatus.ToString());
			return (find != null);
		}

		public bool MarkStatus(TutorialReportStatus.ReportStatus reportStatus)
		{
			// A status is appended only when End is absent and the status itself is not yet
			// stored. The return value tells the caller whether a new mark was written.
			if (!IsAllMarked() && !IsMarked(reportStatus))
			{
				UnityEngine.Debug.Log(
					"::::::::::::::::::::::::::::Call -- MarkStatus -- Send  .. "
					+ reportStatus);
				
				var tutorialReportStatuses = SelectAll();
				tutorialReportStatuses
					.Add(TutorialReportStatus.Create(reportStatus));
				Save(tutorialReportStatuses);
				return true;
			} 
			
			UnityEngine.Debug.Log(
				"::::::::::::::::::::::::::::Call -- MarkStatus -- Failed .. "
					+ reportStatus);
			
			return false;
		}
	}
}
