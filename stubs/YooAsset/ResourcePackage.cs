// Stand-in for YooAsset's ResourcePackage in host play mode, written from the launcher's callers:
// the version file, the manifest (name, size and MD5 per line) and a cache folder yoo/<package>/
// beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace YooAsset
{
	internal sealed class ManifestEntry
	{
		public string Name;
		public long Size;
		public string Md5;
	}

	public class ResourcePackage
	{
		internal const int DownloadTimeoutSeconds = 60;
		private static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private readonly string _packageName;
		private readonly string _cacheRoot;
		private FileSystemParameters _cacheParameters;
		private List<ManifestEntry> _manifest = new List<ManifestEntry>();

		internal ResourcePackage(string packageName)
		{
			_packageName = packageName;
			_cacheRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "yoo", packageName);
		}

		public EOperationStatus InitializeStatus { get; private set; } = EOperationStatus.None;

		public InitializationOperation InitializeAsync(HostPlayModeParameters parameters)
		{
			InitializeStatus = EOperationStatus.Processing;
			var operation = new InitializationOperation(() =>
			{
				_cacheParameters = parameters.CacheFileSystemParameters;
				Directory.CreateDirectory(_cacheRoot);
			});
			operation.Completed += op => InitializeStatus = op.Status;
			return operation;
		}

		public RequestPackageVersionOperation RequestPackageVersionAsync(bool appendTimeTicks, int timeout)
		{
			string query = appendTimeTicks ? "?t=" + DateTime.Now.Ticks : "";
			return new RequestPackageVersionOperation(async () =>
				System.Text.Encoding.UTF8.GetString(await FetchAsync(_packageName + ".version", query, timeout)));
		}

		/// <summary>
		/// The manifest is fetched on every call and kept only in memory, whereas YooAsset also
		/// saves it in its cache and loads it from there when it is present.
		/// </summary>
		public UpdatePackageManifestOperation UpdatePackageManifestAsync(string packageVersion)
		{
			return new UpdatePackageManifestOperation(async () =>
			{
				byte[] data = await FetchAsync($"{_packageName}_{packageVersion}.manifest", "", DownloadTimeoutSeconds);
				_manifest = ParseManifest(System.Text.Encoding.UTF8.GetString(data));
			});
		}

		public ResourceDownloaderOperation CreateResourceDownloader(int downloadingMaxNumber, int failedTryAgain)
		{
			var missing = _manifest.Where(f => !IsCachedWithSize(f)).ToList();
			if (YooAssets.forceFullVerify)
			{
				int verifiers = _cacheParameters != null && _cacheParameters.Parameters.TryGetValue("FILE_VERIFY_MAX_CONCURRENCY", out var value)
					? Convert.ToInt32(value) : 1;
				var changed = new List<ManifestEntry>();
				Parallel.ForEach(_manifest.Except(missing), new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, verifiers) }, file =>
				{
					if (!string.Equals(Md5(File.ReadAllBytes(CachePath(file.Name))), file.Md5, StringComparison.OrdinalIgnoreCase))
						lock (changed)
							changed.Add(file);
				});
				missing.AddRange(_manifest.Where(changed.Contains));
			}
			return new ResourceDownloaderOperation(this, missing, downloadingMaxNumber, failedTryAgain);
		}

		public ClearUnusedCacheFilesOperation ClearUnusedCacheFilesAsync()
		{
			return new ClearUnusedCacheFilesOperation(() =>
			{
				if (!Directory.Exists(_cacheRoot))
					return;
				var listed = new HashSet<string>(_manifest.Select(f => Path.GetFullPath(CachePath(f.Name))));
				foreach (string file in Directory.GetFiles(_cacheRoot, "*", SearchOption.AllDirectories))
				{
					if (!listed.Contains(Path.GetFullPath(file)))
						File.Delete(file);
				}
			});
		}

		internal string CachePath(string name)
		{
			return Path.Combine(_cacheRoot, name.Replace('/', Path.DirectorySeparatorChar));
		}

		internal async Task<byte[]> FetchAsync(string fileName, string query, int timeoutSeconds)
		{
			var services = _cacheParameters?.RemoteServices ?? throw new InvalidOperationException($"Package {_packageName} is not initialized.");
			try
			{
				return await GetAsync(services.GetRemoteMainURL(fileName) + query, timeoutSeconds);
			}
			catch (Exception ex)
			{
				YooLogger.Warning($"{fileName} from the main URL failed, trying the fallback: {ex.Message}");
				return await GetAsync(services.GetRemoteFallbackURL(fileName) + query, timeoutSeconds);
			}
		}

		internal static string Md5(byte[] data)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
		}

		private static async Task<byte[]> GetAsync(string url, int timeoutSeconds)
		{
			using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
			using (var response = await _http.GetAsync(url, cancel.Token))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		private bool IsCachedWithSize(ManifestEntry file)
		{
			var info = new FileInfo(CachePath(file.Name));
			return info.Exists && info.Length == file.Size;
		}

		/// <summary>
		/// Reads one tab-separated name, size and MD5 per line and skips any other line, whereas
		/// YooAsset's manifest is a binary file.
		/// </summary>
		private static List<ManifestEntry> ParseManifest(string text)
		{
			var entries = new List<ManifestEntry>();
			foreach (string line in text.Split('\n'))
			{
				string[] parts = line.Trim('\r').Split('\t');
				if (parts.Length != 3)
					continue;
				entries.Add(new ManifestEntry { Name = parts[0], Size = long.Parse(parts[1], CultureInfo.InvariantCulture), Md5 = parts[2] });
			}
			return entries;
		}
	}
}
