/*
 * Holds thumbnail data in forms that binary serialization can write and read, and sorts list view
 * groups. ThumbnailProperties keeps one image with its raw capture values, image-processing
 * settings and filter objects, most of them as strings. ThumbnailBucket pairs a path with an
 * untyped list of thumbnails, and ThumbnailSettings is a list of such buckets. ListViewGroupSorter
 * uses none of these types and orders groups only by their header text.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace zeus
{
    [Serializable]
    public struct ThumbnailProperties
    {
        public string imageName;
        public string createDate;
        public string fileName;
        public string raw_depth;
        public string raw_pixeltype;
        public string raw_rowBytes;
        public string raw_width;
        public string raw_height;
        public string raw_xRes;
        public string raw_yRes;
        public string ip_brightness;
        public string ip_contrast;
        public string ip_smoothing_strength;
        public string ip_smoothing_preserveDetail;
        public string ip_filter;
        public string ip_filter_intensity;
        public string ip_filter_luminosity_intensity;
        public string ip_filter_detail_enh_intensity;
        public string ip_rotation;
        public string iccprofilefilename;
        public string version;
        public Filter_Custom ip_filter_custom;
        public Filter_USM ip_filter_usm;
        public Filter_GAUSSIANBLUR ip_filter_gb;
        public string scale_value;
        public Image image;
    };

    [Serializable]
    public struct ThumbnailBucket
    {
        public string thumbnailPath;
        /// <summary>
        /// Elements are stored as object, so nothing checks their type, and each one must itself be
        /// serializable for the bucket to serialize.
        /// </summary>
        public ArrayList thumbnails;
    };

    /// <summary>
    /// The thumbnail list that SaveSettings writes and LoadSettings reads with BinaryFormatter.
    /// </summary>
    [Serializable]
    public class ThumbnailSettings : System.Collections.Generic.List<ThumbnailBucket>
    {
    }

    /// <summary>
    /// Orders list view groups by their header text.
    /// </summary>
    public class ListViewGroupSorter : IComparer
    {
        /// <summary>
        /// Only Descending reverses the result, so Ascending and None both give ascending order.
        /// </summary>
        private SortOrder order;

        public ListViewGroupSorter(SortOrder theOrder)
        {
            order = theOrder;
        }

        public int Compare(object x, object y)
        {
            // Both arguments are cast to ListViewGroup, so any other type throws
            // InvalidCastException; with headers "Alpha" and "Beta" the result is negative, and
            // Descending makes it positive so "Beta" sorts first.
            int result = String.Compare(((ListViewGroup)x).Header, ((ListViewGroup)y).Header);
            return order == SortOrder.Descending ? -result : result;
        }
    }
}
