using PeldeLia;
using LordaNo.Animation;

namespace LordaNo.Controls
{
    /// <summary>
    /// Viewer for an Input Hidden
    /// </summary>
    public class InputHiddenViewer : HCControl
    {
        private string MyScriptId;
        private string MyContent;

        /// <summary>
        /// The value is copied once at construction, so later changes to the input object do not
        /// show up here.
        /// </summary>
        public InputHiddenViewer(InputHidden NewInputText)
        {
            MyContent = NewInputText.Content;
        }

        /// <summary>
        /// Gets or sets the scipt id.
        /// </summary>
        public string ScriptId
        {
            get { return MyScriptId; }
            set { this.MyScriptId = value; }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content
        {
            get { return MyContent; }
            set 
            {
                // Nothing is raised when the content changes, so readers must poll this property.
                if (MyContent != value)
                {
                    MyContent = value;
                }
            }
        }

    }
}
