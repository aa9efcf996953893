/*
 * Stores the screen location of each channel's real-time correction form in the options document.
 * RTCorrFormBoundOptions makes a RealtimeCorrectionForms node and one FormSizeStorage per channel,
 * taking the count from the current server configuration. Each storage keeps an X;Y Location
 * attribute on its own ChannelN node.
 */
using Alrelin.AppFramework.Core.XML;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using System.Drawing;
using System.Xml;

namespace Alrelin.Auto.Core.Options
{
    public class RTCorrFormBoundOptions : IXMLFormatable
    {
        private const string TEXT_BOUNDS_NODE_NAME = "RealtimeCorrectionForms";

        private XmlNode _corrFormBoundsNode;
        private readonly IServerConfig _config;

        private FormSizeStorage[] _storages;

        public RTCorrFormBoundOptions(XmlDocument document, XmlNode parent)
        {
            // The configuration is read first because LoadFromXML sizes the storage array from its
            // channel count.
            _config = ConfigManager.Instance.Current;
            LoadFromXML(document, parent);
        }
        #region IXMLFormatable members
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            _corrFormBoundsNode = XMLHelper.FindOrMakeNode(document, parent, TEXT_BOUNDS_NODE_NAME);
            _storages = new FormSizeStorage[_config.MaxChannelCount];
            for(int i = 0; i < _storages.Length; i++)
            {
                _storages[i] = new FormSizeStorage(document, _corrFormBoundsNode, i);
            }
        }
        #endregion IXMLFormatable members

        #region Methods
        /// <summary>
        /// channelIndex is zero-based and must be below MaxChannelCount, or the array access
        /// throws.
        /// </summary>
        public FormSizeStorage GetStorage(int channelIndex)
        {
            return _storages[channelIndex];
        }
        #endregion Methods        
    }

    public class FormSizeStorage : IXMLFormatable
    {
        private const string TEXT_LOCATION_ATTR_NAME = "Location";

        /// <summary>
        /// Node names are one-based: index 0 maps to Channel1.
        /// </summary>
        private string GetMyNodeName()
        {
            return string.Format("Channel{0}", _index + 1);
        }

        private XmlNode _node;

        private XmlAttribute _location;
        /// <summary>
        /// A value that is empty, lacks a second part or is not numeric yields a random point with
        /// each coordinate from 0 to 399. The point is not written back, so every such read gives a
        /// new point.
        /// </summary>
        public Point Location
        {
            get 
            { 
                string st = _location.Value;
                try
                {
                    var splitted = st.Split(';');
                    return new Point(int.Parse(splitted[0]), int.Parse(splitted[1]));
                }
                catch
                {
                    // Защита от некорректного формата
                    var random = new System.Random();
                    return new Point(random.Next(0, 400), random.Next(0, 400));
                }
            }
            set 
            {
                // Writes X, the separator, then Y: the point (120, 45) is stored as 120;45.
                _location.Value = string.Format("{1}{0}{2}", ';', value.X, value.Y);
            }
        }

        private int _index;

        public FormSizeStorage(XmlDocument document, XmlNode parent, int index)
        {
            _index = index;
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable members
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            _node = XMLHelper.FindOrMakeNode(document, parent, GetMyNodeName());
            _location = XMLHelper.FindOrMakeAttribute(document, _node, TEXT_LOCATION_ATTR_NAME);
        }
        #endregion IXMLFormatable members
    }
}
