using System;
using System.Collections.Generic;

namespace Altalia.Signals
{
	public delegate void FileWriteFaultDelegate(ISignal signal);

	public delegate void OnRestoreProgressUpdate(long nProgress);

	public enum LoadReason { CreateMemoryBased, CreateNew, OpenWrite, OpenRead };

	internal interface IAutoSave
	{
		/// <summary>
		/// Internal hook for periodic saving; the return value reports whether the save succeeded.
		/// </summary>
		bool AutoSave();
	}

	public interface ISignal : IDataSource, IDataSourceGraph, IDataSourceTable, IDisposable
	{
		#region Base data
		//Base
		SignalType Type { get; }
		object Tag { get; set; }

		//clearing only points, doesn't remove indexing data
		bool Clear();
		bool Clear(double sensorMin, double sensorMax);
		bool Clear(bool bSendDataChanged);
		bool Clear(double sensorMin, double sensorMax, bool notifyDataChanged);
		#endregion

		#region Import/Export
		//Import/Export
		bool Store(bool setReadonly);

		//[in] - fileNameMask - destination absolute file path mask
		//source - this object (can be just created but not save/load)
		bool ExportToFile(string fileNameMask);

		//[in] - sourcePathAndFileMask - file name (path and mask for internal files) for importFrom (file or layered signal)
		//[in] - restoreProgressUpdate - for updating progress indication
		//[out] - logLine - description of problem found while restoring
		AddSamplesResult ImportFromFile(string sourcePathAndFileMask, bool allowEmptyFile, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine);

		//[in] - sourcePathAndFileMask - file name (path and mask for internal files) for importFrom (file or layered signal)
		//[in] - restoreProgressUpdate - for updating progress indication
		//[out] - logLine - description of problem found while restoring
		AddSamplesResult AppendFromFile(string sourcePathAndFileMask, OnRestoreProgressUpdate restoreProgressUpdate, out string logLine);

		//for access non layered signals
		event SignalEventDelegate OnFileReadFault;
		event FileWriteFaultDelegate OnFileWriteFault;
		event SignalEventDelegate OnFileWriteRestored;
		bool IsFileReadFault { get; }
		bool IsWriteLocked();

		//flush changed pages to file and synchronize indexer files with data before returning from call
		bool Flush();

		event PageStoredDelegate OnPageStored;
		#endregion Import/Export

		#region Properties
		//Serialization
		TimeSpan AutoSaveInterval { get; set; }

		//Names (main info)
		string Name { get; set; }
		string Group { get; set; }

		//it's not "prependedPath\group.name" or "group.name.type" in altalia old way of composing file name!
		//it's simple concatenation of group and name without separator!
		string FullName { get; }

		//path and mask for file naming (incl. path and groupname)
		//doesn't change after object creation
		string FilePathMask { get; }

		//used only before data load from file and for user input
		bool IsMemoryBased { get; }

		//default and most basic signal has only one file, but maybe other files are used too
		//can be changed only before data load from file
		List<string> UsedFiles { get; }

		//Graph values
		LinearTransform Transform { get; set; }

		//Rect (field can be changed indirectly using Transform value)
		RectD DataRect { get; }

		//Rect
		double SensorMin { get; }
		double SensorMax { get; }
		double XAxisAdditionalOffset { get; set; }

		#endregion
	}//interface ISignal

	public interface ISignalFreeTime : ISignal
	{
		//--- IDataSource access functions ---
		AddSamplesResult AddSamples(DataSample sample);
		AddSamplesResult AddSamples(List<DataSample> samples);

		//get last added to the signal sample
		//return false if there is no any data in the signal
		bool TryGetLastSample(out DataSample sample);
	}//interface ISignalFreeTime

	public interface ISignalLayer : IDisposable
	{
		//how every point is stored compressed in layer
		//number of unused bytes in point
		uint GetIndexCompression();

		//used for storing lastPagePart
		int LastPointCompression { get; }

		//needs last indexer block to be raised while autostore
		int GetNeededIndexersCnt();

		//always uses full path and it's file masks
		string FileNameMask { get; }
		List<string> UsedFiles { get; }

		long ThisIndexerPointsCnt { get; }
		long FullPointsCnt { get; }
		bool Store(bool setReadonly);

		//for export into another signal
		//doesn't use Size, writes all indexed points
		bool ExportToFile(string fileNameMask, SignalType type);
		void Clear();
		bool AutoStoreLastPage();

		//increases speed of storing small amounts of points
		byte[] HeaderData { get; }

		event FileMapperStorage.delegOnPageStored OnPageStored;
		event delegOnNeedAdditionalInfoForHeader OnNeedAdditionalInfoForHeader;

		//0 - if this ILayeredSignal is basic Signal object or not parent in the case of LayeredPage
		//>0 - calculated in reversed order: 1 - last parent Signal (indicesIndexer or LayeredPage), 2 - previous one, et cetera
		int ThisIndexerIndex { get; }
		bool IsWriteLocked();
	}//interface ISignalLayer

	public interface IFileAccessErrorRegistrator
	{
		void RaiseFileAccessError(ISignalLayer source, Exception ex);
	}//IFileAccessErrorRegistrator
}
