/*
 * Describes one route: its identifiers, folder and file paths, packed state and packed scenario
 * names. The preview image is loaded from ImageFilePath on first access and kept until Dispose
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ThirdRailsCore.Classes
{
    public class Route : IDisposable
    {
        public bool IsPacked { get; set; }
        public string RouteFilePath { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string Folder { get; set; }
        /// <summary>
        /// Used in ts2020. perhaps used for additional content download
        /// </summary>
        public string PackedId { get; internal set; }
        public string ImageFilePath { get; set; }
        public List<String> PackedScenarios { get; set; } = new List<string>();

        private Image _image;

        /// <summary>
        /// Route image
        /// </summary>
        public Image Image
        {
            // The image is loaded once, on the first read with a non-empty path. If ImageFilePath
            // is changed later, the cached image is still returned.
            get
            {
                if (!string.IsNullOrEmpty(ImageFilePath) && _image == null)
                {
                    // Image.FromFile keeps the file open until the image is disposed, which is why
                    // Dispose must be called to release it.
                    _image = Image.FromFile(ImageFilePath, false);
                }
                return _image;
            }
        }

        public void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
