/*
 * Persists byte messages as one file each in a folder, and on a later run hands back the files
 * left by earlier runs for replay. Each file name holds an 8-digit hex sequence number and a UTC
 * stamp fixed when the instance was created, so each instance writes its own series starting at 1.
 * Store writes, Remove deletes after processing, and LoadReplayData reads other instances'
 * leftovers, oldest instance first and in write order within each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Logging;

namespace Brisalia.Commons.Concurrent
{
	// message processing is not garanteed
	// FileSystem is responsible for garanteeing persisting of message
	// FileSystem garantees forward only progressing of messages
	public class FileSystemQueue
	{
		private readonly string _folderPath;
		private readonly string _instanceString;

		private long _sequenceNumber;
		private ILog _log = LogManager.GetLogger<FileSystemQueue>();

		public FileSystemQueue(string folderPath)
		{
			_folderPath = folderPath;
			if (!Directory.Exists(_folderPath))
			{
				Directory.CreateDirectory(_folderPath);
			}

			// Second-resolution UTC stamp that tells this run's files apart from leftovers; as a
			// plain string it sorts in time order.
			_instanceString = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
		}

		private string GetMessageOutFileName(long sequenceNumber)
		{
			// Example: sequence 26 gives "0000001a_" followed by the instance stamp and ".msg".
			return Path.Combine(_folderPath, sequenceNumber.ToString("x8") + "_" + _instanceString + ".msg");
		}

		private long GetNext()
		{
			// The atomic increment gives each concurrent Store its own number; the first call
			// returns 1.
			return Interlocked.Increment(ref _sequenceNumber);
		}

		public string Store(byte[] data)
		{
			var fileName = GetMessageOutFileName(sequenceNumber: GetNext());
			var tempFileName = fileName + ".tmp";

			// Writing under a .tmp name and renaming afterwards keeps a half-written file out of
			// the *.msg set that replay scans.
			File.WriteAllBytes(tempFileName, data);
			File.Move(tempFileName, fileName);

			return fileName;
		}

		public void Remove(string fileName)
		{
			try
			{
				if (_log.IsTraceEnabled)
				{
					_log.TraceFormat(format: "removing {0} from \n{1}", args: new[] { fileName, Environment.StackTrace });
				}
				var tempFileName = fileName + ".del";
				// Renaming first takes the file out of the *.msg set, so a failed delete leaves a
				// .del file that replay ignores; failures are logged as warnings, not thrown.
				File.Move(fileName, tempFileName);
				File.Delete(tempFileName);
			}
			catch (Exception ex)
			{
				_log.WarnFormat("unable to remove {0} with {1}", fileName, ex.Message);
			}
		}

		// use-less on normal run as queue is clean, exceptions is ok
		private long? ParseSequenceNumber(string path)
		{
			var fileName = Path.GetFileNameWithoutExtension(path);
			// parsing exception not checked: it's file, every file can be anything
			try
			{
				//parseResult not checked - exception is good too, every file can be anything
				var parseResult = long.TryParse(fileName.Substring(0, fileName.IndexOf('_')), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long sq);
				return sq;
			}
			catch
			{
				return null;
			}
		}

		private static string ParseInstanceString(string filePath)
		{
			// Callers only pass names that got through ParseSequenceNumber, which already needed
			// an underscore.
			return Path.GetFileNameWithoutExtension(filePath).Split('_')[1];
		}

		private List<KeyValuePair<string, long?>> GetReplayFiles()
		{
			return Directory
					.GetFiles(_folderPath, "*.msg")
					.Select(path => new KeyValuePair<string, long?>(path, ParseSequenceNumber(path)))
					.Where(kv => kv.Value.HasValue).ToList();
		}

		/// <summary>
		/// Runs lazily as an iterator: nothing is read until the first item is requested, and then
		/// all replay files are read into memory at once. The file name comes with the data so the
		/// caller can Remove it after processing.
		/// </summary>
		public IEnumerable<KeyValuePair<string, byte[]>> LoadReplayData()
		{
			var instanceMessages = IndexInstanceMessages(GetReplayFiles());
			var instanceStrings = instanceMessages.Keys.ToList();
			// Instance stamps sort as strings in time order, so older runs replay first.
			instanceStrings.Sort();

			foreach (var instanceString in instanceStrings)
			{
				var items = instanceMessages[instanceString];
				items.Sort((a, b) => a.SequenceNumber.CompareTo(b.SequenceNumber)); // SequenceNumber is eq index in storage method

				foreach (var indexItem in items)
				{
					yield return new KeyValuePair<string, byte[]>(indexItem.FileName, indexItem.Data);
				}
			}
		}

		private Dictionary<string, List<IndexItem>> IndexInstanceMessages(List<KeyValuePair<string, long?>> files)
		{
			var result = new Dictionary<string, List<IndexItem>>();

			foreach (var file in files)
			{
				var data = TryReadMessageFile(file);
				if (data != null)
				{
					var instanceString = ParseInstanceString(filePath: file.Key);
					// Done/Finished processing
					if (instanceString == _instanceString)
					{
						continue;
					}

					List<IndexItem> instanceFiles;
					if (!result.TryGetValue(key: instanceString, value: out instanceFiles))
					{
						instanceFiles = new List<IndexItem>();
						result[instanceString]= instanceFiles;
					}
					instanceFiles.Add(new IndexItem
					{
						SequenceNumber = file.Value.Value,
						FileName = file.Key,
						Data = data
					});
				}
			}

			return result;
		}

		private byte[] TryReadMessageFile(KeyValuePair<string, long?> file)
		{
			byte[] data = null;
			try
			{
				data = File.ReadAllBytes(path: file.Key);
			}
			catch (Exception e)
			{
				_log.WarnFormat("unable to read: {0} with sequence {1} : {2}", e, file.Key, file.Value, e.Message);
			}

			return data;
		}

		private class IndexItem
		{
			public byte[] Data;
			public string FileName;
			public long SequenceNumber;
		}
	}
}
