/*
 * Writes lines to a text file, optionally rolling over to numbered files once a row limit is
 * reached. Open must be called before WriteLine. With Split set, each Open names the file from the
 * base name, a three-digit counter and the extension, so data.csv becomes data-000.csv, then
 * data-001.csv. Header lines count toward the row limit.
 */
using System;
using System.IO;

namespace ObdaLin
{
	public class SplitWriter
	{
		private string mFileName = "";
		private string mBaseFileName = "";
		private int mRowCount = 0;
		private int mMaxRows = 0;
		private bool mSplit = false;
		private StreamWriter mWriter = null;
		private string mFileExt = "";
		private int mSplitNumber = 0;
		private string mFileHeader = "";
		private int mFileHeaderRows = 0;

		public SplitWriter() {}

		public SplitWriter(string pFileName, int pMaxRows, bool pSplit, string pFileHeader)
		{
			FileName = pFileName;
			MaxRows = pMaxRows;
			Split = pSplit;
			FileHeader = pFileHeader;
		}

		public string FileName
		{
			get{return mFileName;}
			set 
			{
				mFileName = value;
				FileInfo fi = new FileInfo(mFileName);
				// The base name keeps the directory but drops the extension, so split names can
				// insert the counter before it.
				mBaseFileName = fi.DirectoryName + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(mFileName);
				mFileExt = Path.GetExtension(mFileName);
			}
		}
		public int MaxRows
		{
			get{return mMaxRows;}
			set{mMaxRows = value;}
		}
		public bool Split
		{
			get{return mSplit;}
			set{mSplit = value;}
		}
		public string FileHeader
		{
			get{return mFileHeader;}
			set
			{
				mFileHeader = value;
				// The header is counted by splitting on newlines, so "a\nb\n" counts as three
				// rows.
				mFileHeaderRows = mFileHeader.Split('\n').Length;
			}
		}

		public void Open()
		{
			string s;
			if (mSplit)
			{
				s = string.Format("{0}-{1:000}{2}",mBaseFileName,mSplitNumber++,mFileExt);
			}
			else
				s = mFileName;

			mWriter = new System.IO.StreamWriter(s);
			mWriter.AutoFlush = true;
			WriteHeader();
		}

		public void Close()
		{
			if (mWriter != null)
			{
				mWriter.Flush();
				mWriter.Close();
				mWriter = null;
				// The count is reset so the next file's count starts from its header.
				mRowCount = 0;
			}
		}

		private void ReOpen()
		{
			Close();
			Open();
		}

		private void WriteHeader()
		{
			if (mFileHeader != "")
			{
				mWriter.WriteLine(mFileHeader);
				if (mSplit)
					mRowCount += mFileHeaderRows;
			}
		}

		public void WriteLine(string line)
		{
			// Rollover happens when a line arrives at a full file, so no file is left holding only
			// its header.
			if (mSplit && mRowCount >= mMaxRows)
				ReOpen();
			mWriter.WriteLine(line);
			if (mSplit)
			{
				mRowCount += 1;
			}
		}
	}
}
