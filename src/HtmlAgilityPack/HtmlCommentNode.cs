namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents an HTML comment.
    /// </summary>
    public class HtmlCommentNode : HtmlNode
    {
        #region Fields

        /// <summary>
        /// While null, the text comes from the base node, that is, from the parsed source; once
        /// set, it replaces that text.
        /// </summary>
        private string _comment;

        #endregion

        #region Constructors

        internal HtmlCommentNode(HtmlDocument ownerdocument, int index)
            : base(HtmlNodeType.Comment, ownerdocument, index)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets the comment text of the node.
        /// </summary>
        public override string InnerHtml
        {
            get
            {
                if (_comment == null)
                    return base.InnerHtml;
                return _comment;
            }
            set
            {
                // Writes the same field as Comment; setting null falls back to the base text
                // again.
                _comment = value;
            }
        }

        /// <summary>
        /// Gets the comment text of the node.
        /// </summary>
        public override string OuterHtml
        {
            get
            {
                if (_comment == null)
                    return base.OuterHtml;
                // Rebuilt from the stored text, so a value containing "-->" is written into the
                // output as it stands.
                return "<!--" + _comment + "-->";
            }
        }

        /// <summary>
        /// Gets or Sets the comment text of the node.
        /// </summary>
        public string Comment
        {
            get
            {
                if (_comment == null)
                    return base.InnerHtml;
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

        #endregion
    }
}
