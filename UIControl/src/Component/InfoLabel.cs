using System;
using System.Windows.Forms;

namespace UIControl.Component
{
    /// <summary>
    /// 由前导文字和内容组成的Label，如"作  者：" + 作者名
    /// </summary>
    public class InfoLabel : Label
    {
        private String _leadText = string.Empty;
        private String _content = string.Empty;

        /// <summary>
        /// Until Content is set, the label shows the lead text alone, without the placeholder.
        /// </summary>
        public InfoLabel(String lead_text)
        {
            this.LeadText = lead_text;
        }

        public String LeadText
        {
            get { return this._leadText; }
            set
            {
                this._leadText = value;
                this.Bind();
            }
        }

        /// <summary>
        /// Null or empty content shows the placeholder, as InfoLinkLabel does.
        /// </summary>
        public String Content
        {
            get { return this._content; }
            set
            {
                this._content = string.IsNullOrEmpty(value) ? "载入中..." : value;
                this.Bind();
            }
        }

        /// <summary>
        /// Called by both setters, so Text always follows the latest lead text and content.
        /// </summary>
        public void Bind()
        {
            this.Text = this.LeadText + this.Content;
        }
    }
}
