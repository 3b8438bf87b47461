/*
 * Kinds of typed validation, with None as the zero default.
 */
using System;

namespace Privobex.Web
{
    public enum ValidationType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        Date = 3
    }
}
