// Stands in for Mono.Android's Android.Runtime: handle ownership and the resource id fix-up hook.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this copies the ids aapt gave library resources into the app's Resource
        /// class. Here the ids in Resource.designer.cs are the final ones: nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
