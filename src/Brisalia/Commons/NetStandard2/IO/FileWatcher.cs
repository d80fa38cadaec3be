/*
 * Detects changes to one file by comparing its UTC last-write time with the value stored at
 * construction or at the last detected change.
 */
using System;
using System.IO;

namespace Brisalia.Commons.NetStandard2.IO {
	public class FileWatcher {
		private readonly FileInfo _fileInfo;

		private DateTime _lastModifiedAt;

		public FileWatcher(string filePath) {
			if (string.IsNullOrEmpty(filePath)) {
				throw new ArgumentNullException(nameof(filePath));
			}

			_fileInfo = new FileInfo(filePath);

			if (!_fileInfo.Exists) {
				throw new ArgumentException($"File {filePath} not found.");
			}

			// Baseline is taken here, so a write made before construction is not reported.
			_lastModifiedAt = _fileInfo.LastWriteTimeUtc;
		}

		public string FilePath => _fileInfo.FullName;

		/// <summary>
		///  check if file has changed since initialization or last call
		/// </summary>
		public bool HasChanged() {
			// FileInfo caches its properties; without Refresh the stored time would never differ.
			_fileInfo.Refresh();
			// Equality, not ordering, is compared, so a time moved backwards also counts as a
			// change.
			if (_lastModifiedAt == _fileInfo.LastWriteTimeUtc) {
				return false;
			}

			// Storing the new time makes each change be reported once.
			_lastModifiedAt = _fileInfo.LastWriteTimeUtc;
			return true;
		}
	}
}
