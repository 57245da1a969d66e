using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Dormelia.ttrbase;
using static Dormelia.ttr;
using Downloader;

namespace Valdevia
{
    public class DownloadEventData : Download
    {
        /// <summary>
        /// event data
        /// </summary>
        public List<List<RawDataRecord>> Data = null;

        /// <summary>
        /// downloads event data from the TriTon
        /// </summary>
        protected override void DownloadData()
        {
            // Each inner list holds one event's raw records; Data is replaced each run and is null
            // before that.
            Data = tt.DownloadRawData(new DownloadProgress(OnDownloadProgress_th), null);
        }
    }
}
