/*
 * A WinForms link label that shows a lead string followed by a content string, with only the
 * content part drawn as a link. Setting LeadText or Content calls Bind, which rebuilds Text and
 * LinkArea. A click on the control opens Link when one is set.
 */
using System;
using System.Windows.Forms;
using Utilities;

namespace UIControl.Component
{
    /// <summary>
    /// 可以自定义Text和Link的LinkLabel
    /// </summary>
    public class InfoLinkLabel : LinkLabel
    {

        private System.Uri _link;
        private String _leadText = string.Empty;
        private String _content = string.Empty;


        public InfoLinkLabel(String lead_text)
        {
            BindLinkEvent(); 
            // LeadText's setter calls Bind, so the label shows only the lead until Content is
            // assigned.
            this.LeadText = lead_text;
        }

        /// <summary>
        /// 绑定点击事件
        /// </summary>
        protected void BindLinkEvent()
        {
            this.Click += new EventHandler(this.LinkLabel_Click);
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        private void LinkLabel_Click(object sender, EventArgs e)
        {
            // With no link set, the click does nothing.
            if (this.Link == null)
                return;

            ///打开链接
            UriHelper.RedirectTo(this.Link.ToString());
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

        public String Content
        {
            get { return this._content; }

            set
            {
                // Null or empty content is replaced by a loading placeholder, so the linked span
                // is never empty after an assignment.
                if (string.IsNullOrEmpty(value))
                {
                    this._content = "载入中...";
                }
                else
                {
                    this._content = value;
                }
                this.Bind();
            }
        }

        public System.Uri Link
        {
            get { return this._link; }
            // The setter does not call Bind, because the visible text does not depend on the link.
            set { this._link = value;  }
        }

        /// <summary>
        /// 绑定链接和文本
        /// </summary>
        public void Bind()
        {
            this.Text       = this.LeadText + this.Content;
            // For example, lead "Ver: " (5 chars) and content "1.2" give Text "Ver: 1.2" and
            // LinkArea(5, 3), which links only the content.
            this.LinkArea = new LinkArea(this.LeadText.Length, this.Content.Length);
        }

    }
}
