/*
 * Exception that carries an integer error code, read through ErrorCode, and an optional extra
 * object whose text ToString appends on a new line.
 */
using System;

namespace ObdaLin
{
    public class SNR_Exception : System.Exception
    {
        private object extraInfo;
        public const int ERR_NONE = 0;
        public const int ERR_INVALIDFILE = 1;
        public const int ERR_INVALIDFORMAT = 2;
        public const int ERR_FILEIO = 3;
        /// <summary>
        /// Holds whatever int the caller passes; it is not checked against the ERR_ constants.
        /// </summary>
        private int errcode;
        
        public int ErrorCode
        {
            get { return errcode; }
        }
        public SNR_Exception(string message, int code) : base(message)
        {
            extraInfo = null;   // no extra info for this exception
            errcode = code;
        }
        public SNR_Exception(string message, int code, object extra) : base(message)
        {
            extraInfo = extra;  // package any specialized or extra data supplied here
            errcode = code;
        }
        public override string ToString()
        {
            // With code 2 and message "bad", this gives "SNR_Exception: 2 : bad".
            string s = "SNR_Exception: " + errcode.ToString() + " : " + Message;
            if (extraInfo != null) s += ("\n" + extraInfo.ToString());
            return s;
        }
    }
}
