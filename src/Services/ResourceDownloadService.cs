/*
 * Downloads resource archives listed in a ResourceDownloadPlan, installs them by unzipping on
 * worker threads, and keeps the plan and the account's resource version saved. VersionCheck picks
 * one of three info requests by plan state and builds the plan from the reply. ProcessDownload
 * then starts a coroutine that fills a fixed pool of streaming HTTP requests from the download
 * tasks; streamed bytes are appended to a zip file whose MD5 is checked against the resource hash.
 * Once the downloads are done, it queues install jobs, removes each finished task from the plan
 * and saves the plan now and then as a resume point. AbortProcessDownload only sets a flag that
 * the coroutine polls every frame, and the coroutine itself runs the abort callback once its
 * pending work has drained.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BestHTTP;
using BestHTTP.Caching;

using UnityEngine;

using Selririx.Framework;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Services
{
  public class ResourceDownloadService {
    public static readonly string CompressPassword = "COMPRESS_PASSWORD_PLACEHOLDER";

    /// <summary>
    /// Every local path built by CategoryDirectoryPath, DirectoryPath and ZipPath is relative to
    /// this root, and Repair deletes the whole tree under it.
    /// </summary>
    public static readonly string RootDirectory = "Resources";





    // services & dao
    private ResourceDownloadPlanDao resourceDownloadPlanDao;
    private AccountDao accountDao;
    private DateFinishResultDao dateFinishResultDao;
    private BackupAccountDao backupAccountDao;

    // for bg download
    private bool forBackgroundDownload;
    



    // download thread control
    private Coroutine resourceDownloadCoroutine;
    /// <summary>
    /// Set by AbortProcessDownload and polled by the coroutine at the top of each pass of both
    /// loops; it is cleared only inside the abort callback.
    /// </summary>
    private bool isResourceDownloadAborting;
    /// <summary>
    /// Wrapper built by AbortProcessDownload; the coroutine invokes it once draining ends, and it
    /// runs the caller's callback before stopping the coroutine and clearing the handle.
    /// </summary>
    private Action onResourceDownloadAborted;
    /// <summary>
    /// Only a failed background install sets this; it is reset when the install phase begins and
    /// decides between onFailure and onSuccess at the end.
    /// </summary>
    private bool isInstallFailed;





    /// <summary>
    /// Foreground mode: pool of 8 requests, with dialogs on errors.
    /// </summary>
    public ResourceDownloadService(
        ResourceDownloadPlanDao resourceDownloadPlanDao,
        AccountDao accountDao,
        DateFinishResultDao dateFinishResultDao,
        BackupAccountDao backupAccountDao
      ) : this(resourceDownloadPlanDao, accountDao, dateFinishResultDao, backupAccountDao, false) {}

    /// <summary>
    /// The background flag is fixed here and read by nearly every download and install step to pick
    /// pool size, thread manager and error handling.
    /// </summary>
    public ResourceDownloadService(
        ResourceDownloadPlanDao resourceDownloadPlanDao,
        AccountDao accountDao,
        DateFinishResultDao dateFinishResultDao,
        BackupAccountDao backupAccountDao,
        bool forBackgroundDownload
      ) {
      this.resourceDownloadPlanDao = resourceDownloadPlanDao;
      this.accountDao = accountDao;
      this.dateFinishResultDao = dateFinishResultDao;
      this.backupAccountDao = backupAccountDao;

      this.forBackgroundDownload = forBackgroundDownload;

      this.isResourceDownloadAborting = false;
      this.onResourceDownloadAborted = null;
    }


    public bool IsBeforeTutorialPlan() {
      return resourceDownloadPlanDao.IsBeforeTutorialPlan();
    }

    public bool IsAfterTutorialPlan() {
      return resourceDownloadPlanDao.IsAfterTutorialPlan();
    }
    
    public bool ExistsPlan() {
      return resourceDownloadPlanDao.Exists();
    }


    /// <summary>
    /// The plan state chooses the request: before-tutorial, after-tutorial, or the general one when
    /// neither holds. All three build the plan the same way from hostUrl, latestVersion and entry,
    /// and onSuccess is only called from the success handler.
    /// </summary>
    public void VersionCheck(Action<ResourceDownloadPlan> onSuccess, MonoBehaviour monoBehaviour) {
      if (resourceDownloadPlanDao.IsBeforeTutorialPlan()) {
        var request = new BeforeTutorialDownloadResourceInfoApiRequest();
        request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<DownloadResourceInfoApiData>(
          delegate(ApiRequest<DownloadResourceInfoApiData> r) {
            var data = r.GetApiResponse().Data;
            onSuccess(new ResourceDownloadPlan(data.hostUrl, data.latestVersion, data.entry));
          }
        );
        request.Send();
      } else if (resourceDownloadPlanDao.IsAfterTutorialPlan()) {
        var request = new AfterTutorialDownloadResourceInfoApiRequest();
        request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<DownloadResourceInfoApiData>(
          delegate(ApiRequest<DownloadResourceInfoApiData> r) {
            var data = r.GetApiResponse().Data;
            onSuccess(new ResourceDownloadPlan(data.hostUrl, data.latestVersion, data.entry));
          }
        );
        request.Send();
      } else {
        var request = new DownloadResourceInfoApiRequest();
        request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<DownloadResourceInfoApiData>(
          delegate(ApiRequest<DownloadResourceInfoApiData> r) {
            var data = r.GetApiResponse().Data;
            onSuccess(new ResourceDownloadPlan(data.hostUrl, data.latestVersion, data.entry));
          }
        );
        request.Send();
      }
    }

    /// <summary>
    /// The stored handle is how AbortProcessDownload tells whether a run is active.
    /// </summary>
    public void ProcessDownload(
        Action onSuccess,
        Action<ResourceDownloadPlan, ResourceDownloadTask> onProgress,
        Action onFailure,
        Action onDigestFailure,
        ResourceDownloadPlan plan,
        MonoBehaviour monoBehaviour
      ) {
      resourceDownloadCoroutine = monoBehaviour.StartCoroutine(ProcessDownloadCoroutine(onSuccess, onProgress, onFailure, onDigestFailure, plan, monoBehaviour));
    }

    /// <summary>
    /// With no active run the caller's callback fires at once; otherwise it is deferred until the
    /// coroutine reaches a point where pending requests or installs have drained.
    /// </summary>
    public void AbortProcessDownload(MonoBehaviour monoBehaviour, Action _onResourceDownloadAborted) {
      if (resourceDownloadCoroutine != null) {
        isResourceDownloadAborting = true;
        onResourceDownloadAborted = delegate() {
          if (_onResourceDownloadAborted != null) {
            _onResourceDownloadAborted();
          }
          isResourceDownloadAborting = false;
          monoBehaviour.StopCoroutine(resourceDownloadCoroutine);
          resourceDownloadCoroutine = null;
        };
      } else if (_onResourceDownloadAborted != null) {
        _onResourceDownloadAborted();
      }
    }


    /// <summary>
    /// Runs a download phase and then an install phase; install tasks are only queued after every
    /// download task has left the queue and every pool slot is empty.
    /// </summary>
    private IEnumerator ProcessDownloadCoroutine(
        Action onSuccess,
        Action<ResourceDownloadPlan, ResourceDownloadTask> onProgress,
        Action onFailure,
        Action onDigestFailure,
        ResourceDownloadPlan plan,
        MonoBehaviour monoBehaviour
      ) {
      var beforeTime = Time.realtimeSinceStartup;

      // Starts BestHTTP cache maintenance with a 7-day age limit and a 52428800-byte (50 MiB) size
      // limit.
      HTTPCacheService.BeginMaintainence(new HTTPCacheMaintananceParams(TimeSpan.FromDays(7.0), 52428800));

      // The account supplies the resource version sent in each request's User-Agent header.
      var account = accountDao.LoadOrException();
      var downloadTasks = plan.GetTasks(ResourceDownloadTask.Kind.Download);
      var installTasks = plan.GetTasks(ResourceDownloadTask.Kind.Install);

      // Each slot holds at most one in-flight request, so at most 8 run at once in the foreground
      // and 2 in the background.
      int downloadRequestPoolSize = 8;
      if (forBackgroundDownload) {
        downloadRequestPoolSize = 2;
      }

      // The list is filled with nulls so every index exists; a null slot means free, and the slot
      // loop below relies on that.
      var downloadRequetPool = new List<HTTPRequest>(downloadRequestPoolSize);
      for (int i = 0; i < downloadRequestPoolSize; i++) {
        downloadRequetPool.Add(null);
      }

      var downloadFailed = false;
      var digestFailed = false;
      // A slot is set back to null only by the success closure in DownloadRequestCall, so this
      // loop waits for every successful request to finish.
      while (downloadTasks.Count > 0 || downloadRequetPool.Exists(r => r != null)) {
        if (isResourceDownloadAborting) {
          // In-flight requests are not aborted here; the coroutine waits for each slot to be
          // cleared, or for a download to fail, before it reports the abort.
          while (!downloadFailed && downloadRequetPool.Exists(t => t != null)){
            yield return new WaitForEndOfFrame();
          }

          if (onResourceDownloadAborted != null){
            onResourceDownloadAborted();
          }

          yield break;
        }

        // Free slots take tasks from the front of the queue in order until the queue is empty.
        for (int i = 0; i < downloadRequetPool.Count; i++) {
          if (downloadRequetPool[i] != null || downloadTasks.Count == 0) {
            continue;
          }
          var dlTask = downloadTasks[0];
          downloadTasks.RemoveAt(0);

          // The failure delegates only set flags; the requests call them asynchronously, so the
          // check below sees them on a later pass.
          DownloadRequestCall(
              account,
              plan,
              dlTask,
              i,
              downloadRequetPool,
              onProgress,
              delegate() {
                  downloadFailed = true;
              },
              delegate() {
                downloadFailed = true;
                digestFailed = true;
              }
            );
          // An offline attempt leaves the slot empty; the task goes back to the queue.
          if (downloadRequetPool[i] == null) {
            downloadTasks.Insert(0, dlTask);
            // The break stops filling further slots this frame, and the same task is retried from
            // the front of the queue on the next frame.
            break;
          }
        }

        // On any failure the unfinished requests are aborted and a digest failure is reported in
        // preference to a general one.
        if (downloadFailed) {
          foreach (var req in downloadRequetPool) {
            if (req != null && req.State != HTTPRequestStates.Finished) {
              req.Abort();
            }
          }
          
          // Clearing the handle makes a later AbortProcessDownload call run its callback at once.
          resourceDownloadCoroutine = null;
          if (digestFailed) {
            onDigestFailure();
          } else {
            onFailure();
          }

          yield break;
        }
        
        yield return new WaitForEndOfFrame();
      }

      int installProgressCount = 0;
      isInstallFailed = false;
      // installProgressCount is raised when a job is queued and lowered by a successful install,
      // or by a failed one in the background; a failed foreground install keeps this loop waiting.
      while (installTasks.Count != 0 || installProgressCount != 0) {
        // A background run holds back new install jobs while more than 10 are pending, so up to 11
        // can be queued at once; the abort check is skipped during that wait.
        if (forBackgroundDownload && installProgressCount > 10) {
          yield return new WaitForEndOfFrame();
          continue;
        }

        // An abort during installs waits until the pending jobs have all signalled back.
        if (isResourceDownloadAborting) {
          while (installProgressCount > 0){
            yield return new WaitForEndOfFrame();
          }

          if (onResourceDownloadAborted != null){
            onResourceDownloadAborted();
          }

          yield break;
        }

        // Only one install job is queued per frame.
        if (installTasks.Count > 0) {
          var insTask = installTasks[0];
          installTasks.RemoveAt(0);
          installProgressCount += 1;

          InstallCall(
              onProgress,
              plan,
              insTask,
              delegate() {
                installProgressCount -= 1;
              },
              forBackgroundDownload
            );
        }

        yield return new WaitForEndOfFrame();
      }

      // The logged time covers both the download and install phases, in real seconds.
      var afterTime = Time.realtimeSinceStartup;
      Debug.Log("------------------ total result ---------------------");
      Debug.Log(string.Format("  download   : {0}", afterTime - beforeTime));

      resourceDownloadCoroutine = null;
      // Only a background install failure sets isInstallFailed; a foreground one shows a dialog
      // instead and never reaches this point.
      if (isInstallFailed) {
        onFailure();
        yield break;
      }
      onSuccess();
    }


    /// <summary>
    /// The worker function unzips the archive and returns a non-null object only if the target
    /// directory then exists; the zip is deleted only after that check. Foreground jobs go to the
    /// scene-scoped MultiThreadManager and background jobs to BackgroundInstallThreadManager.
    /// </summary>
    private void InstallCall(
        Action<ResourceDownloadPlan, ResourceDownloadTask> onProgress,
        ResourceDownloadPlan plan, 
        ResourceDownloadTask installTask,
        Action onSuccess,
        bool forBackgroundDownload
      ) {
      var resource = installTask.resource;
      
      Func<object> func = delegate() {
        UnzipResource(resource);

        // Success is judged only by whether the extracted directory exists, so the archive must
        // unpack into a directory named after the resource file.
        if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(DirectoryPath(resource))) {
          DeleteZipResource(resource);
          return new object();
        } else {
          return null;
        }
      };

      Action<object> callback = delegate(object result) {
        if (result != null) {
          // Removing the task from the plan before reporting progress means a saved resume point
          // never lists an installed resource.
          DeleteTaskFromPlan(plan, installTask);
          
          onProgress(plan, installTask);
          onSuccess();
        } else {
          // A background install failure is recorded without a dialog, and the counter is decremented.
          if (forBackgroundDownload) {
              isInstallFailed = true;
              onSuccess();
              return;
          }
          
          // The dialog is skipped if another popup is open; either way the pending count is not
          // lowered here.
          if (!ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "インストール中にエラーが発生しました", delegate() {
              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
            });
          }
        }
      };

      if (forBackgroundDownload) {
        ApplicationSelririxMonoBehaviour<BackgroundInstallThreadManager>.Instance.Request(func, callback);
      } else {
        SceneSelririxMonoBehaviour<MultiThreadManager>.Instance.Request(func, callback);
      }
    }


    /// <summary>
    /// The success closure captures index, so it frees exactly the slot it was started in.
    /// </summary>
    private void DownloadRequestCall(
        Account account,
        ResourceDownloadPlan plan, 
        ResourceDownloadTask dlTask,
        int index,
        List<HTTPRequest> downloadRequetPool,
        Action<ResourceDownloadPlan, ResourceDownloadTask> onProgress,
        Action onFailure,
        Action onDigestFailure
      ) {
      // Download returns null when offline, which leaves the slot empty for the coroutine to
      // detect.
      downloadRequetPool[index] = Download(
          account,
          plan,
          dlTask.resource,
          delegate() {
            DeleteTaskFromPlan(plan, dlTask);

            onProgress(plan, dlTask);
            
            downloadRequetPool[index] = null;
          },
          onFailure,
          onDigestFailure
        );
    }
    

    private HTTPRequest Download(
        Account account,
        ResourceDownloadPlan plan,
        DownloadResource resource,
        Action onSuccess,
        Action onRequestFailure,
        Action onDigestFailure
      ) {
      // Offline, a background run reports failure straight away and a foreground run reports it
      // from the dialog button before loading the title scene. If a popup is already open, failure
      // is not reported.
      if (Application.internetReachability == NetworkReachability.NotReachable) {
        var message = TextManager.GetTextByRequestError(RequestError.OffLine);
        
        if (!ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows()) {
          if (forBackgroundDownload) {
            onRequestFailure();
          } else {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", message, delegate() {
              onRequestFailure();
              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
            });
          }
        }

        return null;
      }

      // The category directory must exist before the streamed fragments are appended to the zip
      // inside it.
      var categoryPath = CategoryDirectoryPath(resource);
      if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(categoryPath)) {
        ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory(categoryPath);
      }

      // Fragments are appended, so a leftover zip from an earlier attempt would otherwise be
      // extended rather than replaced.
      DeleteZipResource(resource);

      var _hostUrl = plan.hostUrl;
      var version = plan.latestVersion;
      var kind = resource.kind;
      var file = resource.file;

      // With no hostUrl the API host builds the path; otherwise hostUrl is joined directly, so it
      // must end with a slash. For example, version 12, kind K and file F give hostUrl +
      // "resources/12/K/F".
      Uri uri = null;
      if(_hostUrl == null) {
        uri = GlobalSetting.Api.HostWithPath(StringExtensions.Formats("resources/{0}/{1}/{2}", version, kind, file));
      } else {
        uri = new Uri(StringExtensions.Formats("{0}resources/{1}/{2}/{3}", _hostUrl, version, kind, file));
      }

      // Only non-200 fragments are kept here, for the maintenance message parsed in
      // HandleFinalizeStreaming.
      var responseBuffer = new List<byte[]>();
      // The callback runs for each batch of streamed fragments and again at the end; a terminal
      // error state is handled first and stops all further processing.
      var request = new HTTPRequest(uri, delegate(HTTPRequest req, HTTPResponse res) {
        if(HandleRequestState(req.State, onRequestFailure)){
          return;
        }

        HandleStreaming(res, responseBuffer, resource);
        if (res.IsStreamingFinished) {
          HandleFinalizeStreaming(res, responseBuffer, resource, onSuccess, onRequestFailure, onDigestFailure);
        }
      });

      // The last login time is formatted as "yyyy-MM-dd HH:mm:ss", and an empty string is used
      // when none is stored.
      var lastBootTime = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.LastLoginTime);
      string lastBootTimeStr = string.Empty;
      if(lastBootTime.IsDefined()){
        lastBootTimeStr = lastBootTime.GetOrException().ToString("yyyy-MM-dd HH:mm:ss");
      }

      // The header carries the application version, the account's resource version and the last
      // login time.
      request.SetHeader("User-Agent", string.Format("MonsterMusume/{0}/{1} (Android) ({2})", GlobalSetting.ApplicationVersion, account.resourceVersion, lastBootTimeStr));
      request.UseStreaming = true;
      // Each streamed fragment is up to 2 MiB (2,097,152 bytes).
      request.StreamFragmentSize = 1024 * 1024 * 2;
      // Archives bypass the BestHTTP cache, so the maintenance started in the coroutine does not
      // count them.
      request.DisableCache = true;
      // A connection not made within 20 seconds arrives as ConnectionTimedOut in
      // HandleRequestState.
      request.ConnectTimeout = TimeSpan.FromSeconds(20);
      request.Send();
      return request;
    }


    /// <summary>
    /// Returns true after reporting the Error, Aborted, ConnectionTimedOut and TimedOut states; any
    /// other state returns false so streaming goes on. The foreground dialog reloads the current
    /// scene before reporting failure.
    /// </summary>
    private bool HandleRequestState(HTTPRequestStates state, Action onFailure) {
      string message = null;
      switch (state) {
        case HTTPRequestStates.Error:
          message = TextManager.GetTextByRequestError(RequestError.Error);
          break;

        case HTTPRequestStates.Aborted:
          message = TextManager.GetTextByRequestError(RequestError.Aborted);
          break;

        case HTTPRequestStates.ConnectionTimedOut:
          message = TextManager.GetTextByRequestError(RequestError.ConnectionTimedOut);
          break;

        case HTTPRequestStates.TimedOut:
          message = TextManager.GetTextByRequestError(RequestError.TimedOut);
          break;
      }
      
      if (message != null) {
        if (forBackgroundDownload) {
          onFailure();
        }  else {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", message, delegate() {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Reload();
            onFailure();
          });
        }
        return true;
      } else {
        return false;
      }
    }


    /// <summary>
    /// GetStreamedFragments gives null when no new data has arrived. A 200 body goes to the zip
    /// file on a worker thread; any other status is kept in memory.
    /// </summary>
    private void HandleStreaming(HTTPResponse res, List<byte[]> responseBuffer, DownloadResource resource) {
      var byteList = res.GetStreamedFragments();
      if (byteList == null) {
        return;
      }

      if (res.StatusCode == 200) {
        Func<object> func = delegate() {
          ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Append(
            ZipPath(resource),
            delegate(System.IO.FileStream fs) {
              foreach (byte[] bs in byteList) {
                fs.Write(bs, 0, bs.Length);
              }
            }
          );
          return null;
        };

        // The append job returns null, and its result is not used.
        Action<object> callback = delegate(object result) {};

        if (forBackgroundDownload) {
          ApplicationSelririxMonoBehaviour<BackgroundInstallThreadManager>.Instance.Request(func, callback);
        } else {
          ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(func, callback);;
        }
      } else {
        responseBuffer.AddRange(byteList);
      }
    }


    /// <summary>
    /// A 200 response has the MD5 of the zip computed on a worker thread and compared with
    /// resource.hash. A match frees the slot through onSuccess, and a mismatch leads to
    /// onDigestFailure.
    /// </summary>
    private void HandleFinalizeStreaming(
        HTTPResponse res,
        List<byte[]> responseBuffer,
        DownloadResource resource,
        Action onSuccess,
        Action onRequestFailure,
        Action onDigestFailure
      ) {
      switch (res.StatusCode) {
        case 200:
          Func<object> func = delegate() {
            return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Open<bool>(ZipPath(resource), delegate(System.IO.FileStream fs) {
                var digest = MD5Util.digest(fs);
                return resource.hash == digest;
              });
          };

          Action<object> callback = delegate(object result) {
            var digestResult = (bool)result;
            if (digestResult) {
              onSuccess();
            } else {
              onDigestFailure();
            }
          };

          if (forBackgroundDownload) {
            ApplicationSelririxMonoBehaviour<BackgroundInstallThreadManager>.Instance.Request(func, callback);
          } else {
            ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(func, callback);
          }
          break;

        // For 503 the buffered fragments are joined in order: fragments of 3 and 5 bytes give an
        // 8-byte array, with the second copied at offset 3. The result is decoded as UTF-8 JSON
        // and shown as a maintenance popup.
        case 503:
          try {
            int totalBytes = 0;
            foreach (var responseBytes in responseBuffer) {
              totalBytes += responseBytes.Length;
            }
            byte[] buf = new byte[totalBytes];
            int difPos = 0;
            foreach (var responseBytes in responseBuffer) {
              responseBytes.CopyTo(buf, difPos);
              difPos += responseBytes.Length;
            }

            if (!ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows()) {
              string json = System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length);
              var errorMessage = JsonFx.Json.JsonReader.Deserialize<ApiDataMaintenace>(json);

              var errorMessageText = errorMessage.message;
              // The back key stays blocked until the popup's official-site action is pressed, and
              // that action also reports the failure.
              ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();

              var view = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
              view.Initialize("メンテナンスのお知らせ", errorMessageText, PopupWindowStyle.NormalWithMiddleCenter);
              view.AddAction(new PopupWindowAction(PopupWindowActionType.OfficialSite,
                  delegate(PopupWindowView v, GameObject content) {
                    ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
                    v.Dismiss();

                    Application.OpenURL(GlobalSetting.OfficialSiteURL);

                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                    onRequestFailure();
                  }
                ));
              view.Show(true);
            }

          } catch (Exception) {
            if (!ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows()) {
              ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", "通信エラーが発生しました。\nタイトルに戻ります。", delegate() {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                onRequestFailure();
              });
            }
          }
          break;

        // Any other status shows a generic dialog, in background mode too, and reports failure
        // only when it is dismissed.
        default:
          if (!ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", "エラーが発生しました。", delegate() {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                onRequestFailure();
            });
          }
          break;
      }
    }


    /// <summary>
    /// Saves whenever fewer than 30 tasks remain or the count is a multiple of 20. With 65
    /// remaining there is no save, at 60 and at 40 there is one, and from 29 downward every
    /// completion saves.
    /// </summary>
    private void DeleteTaskFromPlan(ResourceDownloadPlan plan, ResourceDownloadTask task) {
      plan.Complete(task);

      if (plan.tasks.Count < 30 || plan.tasks.Count % 20 == 0) {
        Debug.Log("----- save resume point : " + plan.tasks.Count);
        resourceDownloadPlanDao.Save(plan);
      }
    }


    /// <summary>
    /// Nothing happens without a zip. An existing directory is removed first so old files don't mix
    /// with the new ones, and the archive is extracted into the category directory.
    /// </summary>
    private void UnzipResource(DownloadResource resource) {
      var localFilePath = ZipPath(resource);

      bool dirExist = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(DirectoryPath(resource));
      bool fileExist = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(localFilePath);

      if (fileExist) {
        if (dirExist) {
          ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.DeleteDirectory(DirectoryPath(resource), true);
        }

        var categoryPath = CategoryDirectoryPath(resource);
        ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.UnzipSave(localFilePath, categoryPath, 1024 * 1024);
      }
    }


    private void DeleteZipResource(DownloadResource resource) {
      ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Delete(ZipPath(resource));
    }


    public void RegisterNewPlan(ResourceDownloadPlan plan) {
      resourceDownloadPlanDao.Save(plan);
    }


    public Option<ResourceDownloadPlan> FindPlan() {
      return resourceDownloadPlanDao.Load();
    }


    /// <summary>
    /// The deletions run on a worker thread while the load indicator is shown. The resource version
    /// goes back to 0 and the plan, the date results and the whole resource root are removed.
    /// </summary>
    public void Repair(Action callback) {
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
      ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(
        delegate() {
          DownloadableTextInjector.DeleteDefaultFontFile();

          UpdateResourceVersion(0);
          DeletePlan();
          DeleteDateResult();
          if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(RootDirectory)) {
            ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.DeleteDirectory(RootDirectory, true);
          }
          return null;
        },
        delegate(object result) {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
          callback();
        }
      );
    }


    /// <summary>
    /// The before-tutorial check reads the plan, so it must run before DeletePlan; a
    /// before-tutorial plan does not change the account version.
    /// </summary>
    public void MarkFinish(long latestVersion) {
      if(!resourceDownloadPlanDao.IsBeforeTutorialPlan()){
        UpdateResourceVersion(latestVersion);
      }
      DeletePlan();
    }



    /// <summary>
    /// Saves and backs up the account; without a stored account nothing happens.
    /// </summary>
    private void UpdateResourceVersion(long version) {
      var accountOpt = accountDao.Load();
      if (accountOpt.IsDefined()) {
        var account = accountOpt.Get();
        account.resourceVersion = version;
        accountDao.Save(account);
        backupAccountDao.Backup(account);
      }
    }


    /// <summary>
    /// Gives 0 without an account, the same value that Repair stores.
    /// </summary>
    public long GetResourceVersion() {
      var accountOpt = accountDao.Load();
      if (accountOpt.IsDefined()) {
        var account = accountOpt.Get();
        return account.resourceVersion;
      } else {
        return 0;
      }
    }


    private void DeleteDateResult() {
      dateFinishResultDao.Delete();
    }


    public void DeletePlan() {
      Debug.Log("----- CALL DeletePlan");
      resourceDownloadPlanDao.Delete();
    }


    public static string CategoryDirectoryPath(DownloadResource resource) {
      return RootDirectory + "/" + resource.kind;
    }


    /// <summary>
    /// The enum value becomes its name in the path through string concatenation.
    /// </summary>
    public static string CategoryDirectoryPath(DownloadResource.Kind kind) {
      return RootDirectory + "/" + kind;
    }


    /// <summary>
    /// For kind K and file F the zip path is "Resources/K/F.zip", next to the "Resources/K/F"
    /// directory it unpacks to.
    /// </summary>
    public static string ZipPath(DownloadResource resource) {
      return DirectoryPath(resource) + ".zip";
    }


    public static string DirectoryPath(DownloadResource resource) {
      return CategoryDirectoryPath(resource) + "/" + resource.file;
    }


    public static string DirectoryPath(DownloadResource.Kind kind, long id) {
      // The id is zero-padded to 10 digits, so id 42 gives "Resources/K/0000000042".
      return CategoryDirectoryPath(kind) + "/" + string.Format("{0:d10}", id);
    }

  }
}
