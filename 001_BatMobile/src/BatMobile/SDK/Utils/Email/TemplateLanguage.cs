/*
 * Serializable email template language; PlanText is its only member.
 */
using System;

namespace BatMobile.SDK.Utils.Email
{
    [Serializable]
    public enum TemplateLanguage
    {
        PlanText
    }
}
