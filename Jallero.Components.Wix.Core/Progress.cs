/*
 * Plain mutable record of a progress value, its message and an indeterminate flag.
 */
using System;

namespace Jallero.Components.Wix.Core
{
    public class Progress
    {
        public double Value = 0.0;
        public string Message = string.Empty;
        public bool IsIndeterminate = true;
    }
}
