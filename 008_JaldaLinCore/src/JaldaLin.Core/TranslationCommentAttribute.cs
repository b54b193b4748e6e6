/*
 * Attribute carrying one free-text comment, exposed read-only through Text.
 */
using System;

namespace JaldaLin
{
    public class TranslationCommentAttribute : Attribute
    {
        public string Text { get; }

        public TranslationCommentAttribute(string comment)
        {
            Text = comment;
        }
    }
}
