/*
 * Declares the position-change callback used by IПлеер, which takes a DateTime.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public delegate void СменаПозицииHandler(DateTime time);
}
