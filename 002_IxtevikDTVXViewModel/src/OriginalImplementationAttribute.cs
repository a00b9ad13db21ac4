/*
 * Defines a kind enum and an attribute that tags any code element, more than once if needed and
 * without passing to subclasses, with one of those kinds and a free-text message.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 独自に手を入れた実装の種類
    /// </summary>
    public enum OriginalImplementationType
    {
        /// <summary>アプリで変更した</summary>
        AppModifide,
        /// <summary>表示するメッセージIDを適正化した</summary>
        MessageIdRemedy,
    }

    /// <summary>
    /// 独自に手を入れた実装であることと、その理由を記す
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class OriginalImplementationAttribute : Attribute
    {
        public OriginalImplementationType Type { get; set; }

        public string Message { get; set; }
    }
}
