// Stand-in of the studio's Android helper: hands out the Java store class (its platformCode is 0 unless a test sets another; 32 is Google Play).
using UnityEngine;

namespace DalteBex
{
    public static class AndroidHelper
    {
        public const string IapManagerClass = "com.daltebex.iap.IapManager";

        public static AndroidJavaClass getIapManagerAndroidObject()
        {
            return new AndroidJavaClass(IapManagerClass);
        }
    }
}
