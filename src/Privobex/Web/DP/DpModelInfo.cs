/*
 * Reflects over a model type's public properties to produce the metadata the DP client needs.
 * DpComputedAttribute properties become JavaScript function literals wrapping the attribute's
 * expression. Validator dictionaries combine rules written by DpValidateAttribute with a numeric
 * type code. Both generic DP bases call Get(typeof(TDataOut)) and copy Computeds and Validators
 * into DpContextInvocation.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Privobex.Web.DP
{
    internal struct DpModelInfo
    {
        public IEnumerable<DpComputedProperty> Computeds;
        public IEnumerable<DpValidatedProperty> Validators;

        public static DpModelInfo Get(Type modelType)
        {
            // Unwraps Nullable<T>; for a class type such as TDataOut the type is used unchanged.
            modelType = Nullable.GetUnderlyingType(modelType) ?? modelType;

            var computeds = new List<DpComputedProperty>();
            var validators = new List<DpValidatedProperty>();

            foreach (var prop in modelType.GetProperties())
            {
                var computed = prop.GetCustomAttribute<DpComputedAttribute>();
                if (computed != null)
                {
                    computeds.Add(new DpComputedProperty
                    {
                        Name = prop.Name,
                        Computed = PrivobexLib.Util.JavaScript.Literal("function(){" + computed.Expression + "}")
                    });
                }

                
                // A new dictionary per property; the attribute, when present, writes its rules
                // into it first.
                var validator = new Dictionary<string, object>();
                prop.GetCustomAttribute<DpValidateAttribute>()?.ApplyToJsonValidator(validator);

                var type = prop.PropertyType;
                if (type != null)
                {
                    // Type codes: int and int? give 1, float, decimal and their nullables give 2,
                    // DateTime and DateTime? give 3, and bool gives 4; bool?, double, long, string
                    // and other types add no code and leave any Type entry from the attribute as
                    // it is.
                    if (type == typeof(int) || type == typeof(int?))
                        validator["Type"] = 1;
                    else if (type == typeof(float) || type == typeof(float?) || type == typeof(decimal) || type == typeof(decimal?))
                        validator["Type"] = 2;
                    else if (type == typeof(DateTime) || type == typeof(DateTime?))
                        validator["Type"] = 3;
                    else if (type == typeof(bool))
                        validator["Type"] = 4;
                }

                // A property is listed only if the attribute or a type code added an entry, so an
                // unannotated string property produces no validator.
                if (validator.Count > 0)
                {
                    validators.Add(new DpValidatedProperty
                    {
                        Name = prop.Name,
                        Validator = validator
                    });
                }
            }

            return new DpModelInfo
            {
                Computeds = computeds,
                Validators = validators
            };
        }
    }
}
