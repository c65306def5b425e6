using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AlbumControlLibrary
{
	//==============================================
	/// <summary>
	/// Photo Album Type
	/// </summary>
    public enum PhotoAlbumType { Default = 1, CustomCover = 2, Favorite25 = 3, NoInternet = 4, NoAlbum = 5 }
    /// <summary>
	/// Photo Album Struct
	/// </summary>
    public struct PhotoAlbumInfo
    {
        /// <summary>
        /// Held as object, so == compares references; compare IDs with Equals.
        /// </summary>
        public object AlbumID;
        /// <summary>
        /// default(PhotoAlbumInfo) leaves this at 0, which matches no named PhotoAlbumType member.
        /// </summary>
        public PhotoAlbumType AlbumType;
        public Uri AlbumUri;
        public string AlbumText;
        public string AlbumOriginalUriString; // For those which Uri may be null or Uri doesn't represents their source.
    }
    //==============================================
}
