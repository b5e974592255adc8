/*
 * Serializable email templating engine; Mustache is its only member.
 */
using System;

namespace BatMobile.SDK.Utils.Email
{
    [Serializable]
    public enum TemplatingLanguage
    {
        Mustache
    }
}
