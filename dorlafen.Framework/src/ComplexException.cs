/*
 * Turns an error object reported by a native library into a managed exception. Dispatch reads the
 * object's place, reason and extended reason through exported functions, destroys the native
 * object, then throws. The reason becomes the exception Message, and an empty extended reason
 * falls back to the reason.
 */
using System;
using System.Runtime.InteropServices;
using dorlafen.Framework.Utils;
using dorlafen.Framework.Text;

namespace dorlafen.Framework
{
    public class ComplexException : Exception
    {
        private delegate IntPtr DestructorDelegate(IntPtr self);
        private delegate IntPtr GetStringDelegate(IntPtr self,
            [MarshalAs(UnmanagedType.LPStr)] ref string message);

        private ComplexException(string place, string reson, string resonEx)
            : base(reson)
        {
            place_ = place;
            reson_ = reson;
            if (resonEx != "")
                resonEx_ = resonEx;
            else
                resonEx_ = reson;
        }

        private string place_ = "";
        private string reson_ = "";
        private string resonEx_ = "";

        public string Place
        {
            get { return place_; }
        }

        public string Reson
        {
            get { return reson_; }
        }

        public string ResonEx
        {
            get { return resonEx_; }
        }

        public static void Dispatch(NativeDllLoader loader, IntPtr self)
        {
            // A zero handle means there is no error, so Dispatch returns without throwing.
            if (self != IntPtr.Zero)
            {
                string place = "";
                loader.GetDelegate<GetStringDelegate>("complexException_getPlace")(self, ref place);
                string reson = "";
                loader.GetDelegate<GetStringDelegate>("complexException_getReason")(self, ref reson);
                string resonEx = "";
                loader.GetDelegate<GetStringDelegate>("complexException_getReasonEx")(self, ref resonEx);
                // The strings are read before the destructor runs because they come from the
                // object it releases.
                loader.GetDelegate<DestructorDelegate>("complexException_dtor")(self);
                throw new ComplexException(place, reson, resonEx);
            }
        }
    }
}
