/*
 * Adds helpers to the WiX bootstrapper Engine: reading a typed engine variable with a fallback,
 * and evaluating a condition expression that is itself stored in a string variable.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jallero.Components.Wix.Core
{
    public static class EngineExtensions
    {
        public static T GetValueOrDefault<T>(this Engine.Variables<T> variables, string name, T defaultValue = default(T))
        {
            if (variables.Contains(name))
                return variables[name];
            else
                return defaultValue;
        }

        public static bool EvaluateStoredCondition(this Engine engine, string variableName)
        {
            var condition = engine.StringVariables.GetValueOrDefault(variableName);

            // A missing variable yields null here, so both a missing and an empty condition skip
            // evaluation and return false.
            if (string.IsNullOrEmpty(condition))
                return false;

            return engine.EvaluateCondition(condition);
        }

    }
}
