/*
 * Binds the Common section of the options document to form-position settings.
 * RTCorrFormBoundOptions works on the Common node itself, while the EventForm and ImageForm child
 * nodes each get a ViewOptions. Construction only runs LoadFromXML, which can be called again to
 * rebind all three objects to another document.
 */
using System.Xml;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.Auto.Core.Options
{
    /// <summary>
    /// Общие параметры
    /// </summary>
    public class CommonOptions: IXMLFormatable
    {
        public const string TEXT_ROOT_NODE_COMMON = "Common";
        const string TEXT_EVENTEDITFORMVIEW_NODE_NAME = "EventForm";
        const string TEXT_IMAGEFORM_NODE_NAME = "ImageForm";

        private RTCorrFormBoundOptions _rtCommonOptions;
        public RTCorrFormBoundOptions RTCorrFormBound
        {
            get { return _rtCommonOptions; }
        }

        private ViewOptions _eventFormBounds;
        public ViewOptions EventFormBounds
        {
            get { return _eventFormBounds; }
        }

        private ViewOptions _imageFormBounds;
        public ViewOptions ImageFormBounds
        {
            get { return _imageFormBounds; }
        }

        public CommonOptions(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            // The Common node always hangs under the document's root element, whatever parent is
            // passed.
            var root = document.DocumentElement;
            // The option objects are built only after their nodes are obtained, because each
            // constructor reads from the node it receives.
            var common = XMLHelper.FindOrMakeNode(document, root, TEXT_ROOT_NODE_COMMON);

            var eventForm = XMLHelper.FindOrMakeNode(document, common, TEXT_EVENTEDITFORMVIEW_NODE_NAME);
            var imageForm = XMLHelper.FindOrMakeNode(document, common, TEXT_IMAGEFORM_NODE_NAME);

            _rtCommonOptions = new RTCorrFormBoundOptions(document, common);
            _eventFormBounds = new ViewOptions(document, eventForm);
            _imageFormBounds = new ViewOptions(document, imageForm);
        }
        #endregion IXMLFormatable Members
    }
}
