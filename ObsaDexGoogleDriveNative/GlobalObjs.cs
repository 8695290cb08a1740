using System.Collections.Generic;

using DrariZo;

// The objects behind the handles Module1 hands to the native caller, by the number each handle points to.
internal static class GlobalObjs
{
    /// <summary>
    /// Libraries and iterators have separate key spaces, so one number may key both maps.
    /// </summary>
    internal static Dictionary<int, GoogleDriveLib> _GCLibMap = new Dictionary<int, GoogleDriveLib>();

    internal static Dictionary<int, DriveItemIterator> _GCIteratorMap = new Dictionary<int, DriveItemIterator>();
}
