/*
 * Tracks resource download progress as a flat task list. The constructor queues one download task
 * and one install task per resource. Complete removes a finished task and adds to the counters. A
 * download weighs 5 and an install weighs 1, and Complete repeats those numbers from the
 * constructor, so the two places must change together.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	/**
	 * リソース（DLC）個々のダウンロードの進行情報を管理する。
	 * 
	 * tasks から返される、ダウンロードタスクのコレクションを管理し、ダウンロードを抽象化する。
	 */
	public class ResourceDownloadPlan
	{
		public long latestVersion;
		public long totalResource;
		public List<ResourceDownloadTask> tasks;
		public long totalWeight;

		public long completedWeight;
		public long completedDownload;
		public long completedInstall;

		public string hostUrl;

		/**
		 * 指定した DLCリソースの配列を、個々のDL状態を管理する ResourceDownloadTask として登録する
		 * 
		 * 当メソッド実行時点では、まだダウンロードは発生しない。
		 */
		public ResourceDownloadPlan(string hostUrl, long latestVersion, List<DownloadResource> resources)
		{
			this.hostUrl = hostUrl;
			this.latestVersion = latestVersion;
			// A null resources list throws here; an empty list leaves no tasks and a totalWeight
			// of 0.
			this.totalResource = resources.Count;

			this.totalWeight = 0;
			this.completedWeight = 0;
			this.completedDownload = 0;
			this.completedInstall = 0;

			var ts = new List<ResourceDownloadTask>();
			// All downloads are queued before all installs, so three resources give six tasks and
			// a totalWeight of 3 × 5 + 3 = 18.
			foreach (var r in resources)
			{
				var t = new ResourceDownloadTask(r, ResourceDownloadTask.Kind.Download, 5L);
				ts.Add(t);
				totalWeight += 5L;
			}
			foreach (var r in resources)
			{
				var t = new ResourceDownloadTask(r, ResourceDownloadTask.Kind.Install, 1);
				ts.Add(t);
				totalWeight++;
			}

			this.tasks = ts;
		}

		public List<ResourceDownloadTask> GetTasks(ResourceDownloadTask.Kind kind)
		{
			// Returns a new list, so calling Complete while looping over the result does not
			// change the list being iterated.
			var result = new List<ResourceDownloadTask>();
			foreach (var p in this.tasks)
			{
				if (p.kind == kind)
				{
					result.Add(p);
				}
			}
			return result;
		}

		public void Complete(ResourceDownloadTask task)
		{
			// The counters grow on every call, whether or not the task was still in tasks; the
			// task's own weight field is not read.
			this.tasks.Remove(task);

			switch (task.kind)
			{
				case ResourceDownloadTask.Kind.Download:
					this.completedWeight += 5L;
					this.completedDownload++;
					break;
				case ResourceDownloadTask.Kind.Install:
					this.completedWeight++;
					this.completedInstall++;
					break;
			}
		}
	}

	/**
	 * ひとつのDLC の status を管理する
	 */
	public class ResourceDownloadTask
	{
		public DownloadResource resource;
		public Kind kind;
		public long weight;

		public ResourceDownloadTask(DownloadResource resource, Kind kind, long weight)
		{
			this.resource = resource;
			this.kind = kind;
			this.weight = weight;
		}

		public enum Kind
		{
			Download,
			Install,
		}
	}
}
