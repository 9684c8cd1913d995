// Stand-in for YooAsset's asynchronous operations, written from the launcher's callers. Each one
// runs on the thread pool and reports back through the SynchronizationContext that was current
// when it started, as the real library reports on its main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace YooAsset
{
	public enum EOperationStatus
	{
		None,
		Processing,
		Succeed,
		Failed,
	}

	/// <summary>
	/// YooAsset's base class also has IsDone and Progress, but this one does not: completion shows
	/// only through Status, Completed and Task.
	/// </summary>
	public abstract class AsyncOperationBase
	{
		private readonly SynchronizationContext _context = SynchronizationContext.Current;
		private readonly TaskCompletionSource<bool> _done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly object _lock = new object();
		private Action<AsyncOperationBase> _completed;
		private bool _isDone;

		public EOperationStatus Status { get; private set; } = EOperationStatus.None;
		public string Error { get; private set; }
		public Task Task => _done.Task;

		public event Action<AsyncOperationBase> Completed
		{
			add
			{
				lock (_lock)
				{
					if (!_isDone)
					{
						_completed += value;
						return;
					}
				}
				value(this);
			}
			remove
			{
				lock (_lock)
					_completed -= value;
			}
		}

		/// <summary>Runs the work off the caller's thread; a thrown exception fails the operation.</summary>
		protected void Run(Func<Task<string>> work)
		{
			Status = EOperationStatus.Processing;
			Task.Run(async () =>
			{
				string error;
				try
				{
					error = await work();
				}
				catch (Exception ex)
				{
					error = ex.Message;
				}
				Post(() => Finish(error));
			});
		}

		private void Finish(string error)
		{
			Error = error;
			Status = error == null ? EOperationStatus.Succeed : EOperationStatus.Failed;
			Action<AsyncOperationBase> completed;
			lock (_lock)
			{
				_isDone = true;
				completed = _completed;
			}
			try
			{
				completed?.Invoke(this);
			}
			finally
			{
				_done.TrySetResult(true);
			}
		}

		protected void Post(Action action)
		{
			if (_context == null)
				action();
			else
				_context.Post(_ => action(), null);
		}
	}

	public sealed class InitializationOperation : AsyncOperationBase
	{
		internal InitializationOperation(Action work)
		{
			Run(() =>
			{
				work();
				return Task.FromResult<string>(null);
			});
		}
	}

	public sealed class RequestPackageVersionOperation : AsyncOperationBase
	{
		public string PackageVersion { get; private set; }

		internal RequestPackageVersionOperation(Func<Task<string>> fetch)
		{
			Run(async () =>
			{
				PackageVersion = (await fetch()).Trim();
				return null;
			});
		}
	}

	public sealed class UpdatePackageManifestOperation : AsyncOperationBase
	{
		internal UpdatePackageManifestOperation(Func<Task> update)
		{
			Run(async () =>
			{
				await update();
				return null;
			});
		}
	}

	public sealed class ClearUnusedCacheFilesOperation : AsyncOperationBase
	{
		internal ClearUnusedCacheFilesOperation(Action clear)
		{
			Run(() =>
			{
				clear();
				return Task.FromResult<string>(null);
			});
		}
	}

	public sealed class ResourceDownloaderOperation : AsyncOperationBase
	{
		private readonly ResourcePackage _package;
		private readonly List<ManifestEntry> _files;
		private readonly int _downloadingMaxNumber;
		private readonly int _failedTryAgain;
		private int _currentCount;
		private long _currentBytes;

		public int TotalDownloadCount { get; }
		public long TotalDownloadBytes { get; }
		public int CurrentDownloadCount => _currentCount;
		public long CurrentDownloadBytes => _currentBytes;
		public Action<string, string> DownloadErrorCallback { get; set; }
		public Action<int, int, long, long> DownloadUpdateCallback { get; set; }

		internal ResourceDownloaderOperation(ResourcePackage package, List<ManifestEntry> files, int downloadingMaxNumber, int failedTryAgain)
		{
			_package = package;
			_files = files;
			_downloadingMaxNumber = Math.Max(1, downloadingMaxNumber);
			_failedTryAgain = Math.Max(0, failedTryAgain);
			TotalDownloadCount = files.Count;
			TotalDownloadBytes = files.Sum(f => f.Size);
		}

		public void BeginDownload()
		{
			Run(async () =>
			{
				string firstError = null;
				using (var slots = new SemaphoreSlim(_downloadingMaxNumber))
				{
					// Every file is still attempted after one fails, and the operation fails only
					// when all have finished, with the first error. YooAsset's downloader instead
					// stops starting files and fails as soon as one file has failed.
					await Task.WhenAll(_files.Select(async file =>
					{
						await slots.WaitAsync();
						try
						{
							string error = await DownloadWithRetries(file);
							if (error != null)
							{
								Interlocked.CompareExchange(ref firstError, $"{file.Name}: {error}", null);
								Post(() => DownloadErrorCallback?.Invoke(file.Name, error));
								return;
							}
							// Counted and posted under one lock, so the updates arrive in order.
							lock (_files)
							{
								int count = ++_currentCount;
								long bytes = _currentBytes += file.Size;
								// Progress moves only when a whole file is in the cache, whereas
								// YooAsset also counts the bytes of files still downloading.
								Post(() => DownloadUpdateCallback?.Invoke(TotalDownloadCount, count, TotalDownloadBytes, bytes));
							}
						}
						finally
						{
							slots.Release();
						}
					}));
				}
				return firstError;
			});
		}

		private async Task<string> DownloadWithRetries(ManifestEntry file)
		{
			string error = null;
			for (int attempt = 0; attempt <= _failedTryAgain; attempt++)
			{
				string temp = _package.CachePath(file.Name) + ".temp";
				try
				{
					byte[] data = await _package.FetchAsync(file.Name, "", ResourcePackage.DownloadTimeoutSeconds);
					string md5 = ResourcePackage.Md5(data);
					if (!string.Equals(md5, file.Md5, StringComparison.OrdinalIgnoreCase))
						throw new InvalidDataException($"MD5 {md5} differs from the manifest's {file.Md5}.");
					Directory.CreateDirectory(Path.GetDirectoryName(temp));
					File.WriteAllBytes(temp, data);
					string target = _package.CachePath(file.Name);
					if (File.Exists(target))
						File.Delete(target);
					File.Move(temp, target);
					return null;
				}
				catch (Exception ex)
				{
					error = ex.Message;
					if (File.Exists(temp))
						File.Delete(temp);
				}
			}
			return error;
		}
	}
}
