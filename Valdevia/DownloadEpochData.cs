using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Dormelia.ttrbase;
using static Dormelia.ttr;
using Downloader;

namespace Valdevia
{
    public class DownloadEpochData : Download
    {
        /// <summary>
        /// epoch data
        /// </summary>
        public List<EpochDataRecord> Data = null;

        /// <summary>
        /// downloads epoch data from the TriTon
        /// </summary>
        protected override void DownloadData()
        {
            // Replaces Data with the result each run; it stays null until the first download
            // completes.
            Data = tt.DownloadEpochData(new DownloadProgress(OnDownloadProgress_th), null);
        }
    }
}
