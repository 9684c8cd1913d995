// Stand-in for the YooAsset resource-package library, written from the launcher's callers: the
// package registry with the launcher's own statics, the play-mode parameters and the logger.
using System;
using System.Collections.Generic;

namespace YooAsset
{
	/// <summary>
	/// Only host play mode exists here, whereas YooAsset's enum also has editor-simulate, offline
	/// and web play modes.
	/// </summary>
	public enum EPlayMode
	{
		HostPlayMode,
	}

	public interface IRemoteServices
	{
		string GetRemoteMainURL(string fileName);
		string GetRemoteFallbackURL(string fileName);
	}

	public class FileSystemParameters
	{
		internal IRemoteServices RemoteServices;
		internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

		/// <summary>Nothing is built into the program here: accepted and unused.</summary>
		public static FileSystemParameters CreateDefaultBuildinFileSystemParameters()
		{
			return new FileSystemParameters();
		}

		public static FileSystemParameters CreateDefaultCacheFileSystemParameters(IRemoteServices remoteServices)
		{
			return new FileSystemParameters { RemoteServices = remoteServices };
		}

		public void AddParameter(string name, object value)
		{
			Parameters[name] = value;
		}
	}

	public class HostPlayModeParameters
	{
		public FileSystemParameters BuildinFileSystemParameters;
		public FileSystemParameters CacheFileSystemParameters;
	}

	public static class YooLogger
	{
		public static void Error(string info)
		{
			Console.Error.WriteLine("[YooAsset] error: " + info);
		}

		public static void Warning(string info)
		{
			Console.Error.WriteLine("[YooAsset] warning: " + info);
		}
	}

	public static class YooAssets
	{
		public static bool forceFullVerify;
		public static string resUrl;
		public static string resFallBackUrl;
		public static string resVersion;
		public static string manifestVer;

		private static readonly Dictionary<string, ResourcePackage> _packages = new Dictionary<string, ResourcePackage>();

		public static ResourcePackage CreatePackage(string packageName)
		{
			lock (_packages)
			{
				if (_packages.ContainsKey(packageName))
					throw new InvalidOperationException($"Package {packageName} already exists.");
				var package = new ResourcePackage(packageName);
				_packages.Add(packageName, package);
				return package;
			}
		}

		/// <summary>
		/// A missing package throws here, whereas YooAsset logs an error and returns null.
		/// </summary>
		public static ResourcePackage GetPackage(string packageName)
		{
			return TryGetPackage(packageName) ?? throw new InvalidOperationException($"Package {packageName} does not exist.");
		}

		public static ResourcePackage TryGetPackage(string packageName)
		{
			lock (_packages)
				return _packages.TryGetValue(packageName, out var package) ? package : null;
		}
	}
}
