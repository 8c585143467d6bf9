/*
 * Builds and dismantles a tree of dependent textual parameters that hang off parameter values.
 * Each AddDependentParameter overload finds or creates a dependent parameter by short name in its
 * owner's list, attaches a new value group that records the triggering value, and links the
 * parameter back to its parent. The Delete overloads work the other way: deleting a value first
 * deletes every value group that refers to it, and removing a parameter's last group detaches that
 * parameter from its parent. GetParametersInSubtree lists a dependent parameter and everything
 * nested below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;

namespace WorkParamConfigToolWPF.Utils
{
    public static class TextualParameterExtensions
    {
        /// <summary>
        /// The group keeps both the value object (BaseValue) and its ShortName, and
        /// Delete(ParamTextValue) later finds groups through BaseValue.
        /// </summary>
        public static DependentTextualParameterValueGroup AddDependentParameter(this ParamTextValue paramValue, string parameterShortName)
        {
            var parameter = paramValue.Parameter;

            var dependent = AddToDependentParameterList(parameter.DependentParameterList, parameterShortName);

            var valueGroup = CreateValueGroup(dependent);
            valueGroup.BaseValue = paramValue;
            valueGroup.ValueReference = paramValue.ShortName;

            dependent.ParentIndependent = parameter;
            dependent.DependentValues.Add(valueGroup);

            return valueGroup;
        }

        /// <summary>
        /// Enumerative values get no BaseValue link, so the group is identified only by the
        /// ToString text of Value, which is also how Delete(DoubleEnumValue) matches it later.
        /// </summary>
        public static DependentTextualParameterValueGroup AddDependentParameter(this DoubleEnumValue paramValue, string parameterShortName)
        {
            var parameter = paramValue.Param;
            var dependent = AddToDependentParameterList(parameter.DependentParameters, parameterShortName);

            var valueGroup = CreateValueGroup(dependent);
            valueGroup.ValueReference = paramValue.Value.ToString();

            dependent.ParentIndependent = parameter;
            dependent.DependentValues.Add(valueGroup);

            return valueGroup;
        }

        /// <summary>
        /// Nested case: the parameter goes into the value group's own list and is linked through
        /// ParentDependent rather than ParentIndependent.
        /// </summary>
        public static DependentTextualParameterValueGroup AddDependentParameter(this DependentParamTextValue paramValue, string parameterShortName)
        {
            var dependent = AddToDependentParameterList(paramValue.ValueGroup.DependentTextualParameterList, parameterShortName);

            var valueGroup = CreateValueGroup(dependent);
            valueGroup.BaseValueDep = paramValue;
            valueGroup.ValueReference = paramValue.ShortName;

            dependent.ParentDependent = paramValue.Parameter;
            dependent.DependentValues.Add(valueGroup);

            return valueGroup;
        }

        public static void Delete(this ParamTextValue parameterValue)
        {
            var parameter = parameterValue.Parameter;

            // ToList takes a snapshot because each depVal.Delete removes from DependentValues and
            // possibly from DependentParameterList, which would break a live enumeration.
            foreach (var depVal in parameter.DependentParameterList.SelectMany(dp => dp.DependentValues).Where(dv => dv.BaseValue.Equals(parameterValue)).ToList())
            {
                depVal.Delete();
            }

            parameter.ParameterList.Remove(parameterValue);
        }

        public static void Delete(this DoubleEnumValue enumValue)
        {
            var parameter = enumValue.Param;

            foreach (var depParam in parameter.DependentParameters.SelectMany(dp => dp.DependentValues).Where(dv => dv.ValueReference == enumValue.Value.ToString()).ToList())
            {
                depParam.Delete();
            }

            parameter.Values.Remove(enumValue);
        }

        public static void Delete(this DependentTextualParameterValueGroup valueGroup)
        {
            valueGroup.DependentParameter.DependentValues.Remove(valueGroup);

            // Once the last group is gone, the follow-up Delete finds no group for ValueReference
            // and goes on to detach the now empty parameter from its parent.
            if (!valueGroup.DependentParameter.DependentValues.Any())
            {
                valueGroup.DependentParameter.Delete(valueGroup.ValueReference);
            }
        }

        public static void Delete(this DependentTextualParameter parameter, string parentValue)
        {
            // SingleOrDefault throws if two groups share this ValueReference; with no match it
            // returns null and only the emptiness check below runs.
            var group = parameter.DependentValues.SingleOrDefault(x => x.ValueReference == parentValue);

            if(group != null)
            {
                parameter.DependentValues.Remove(group);
            }

            if (parameter.DependentValues.Any())
            {
                return;
            }

            // The parents are tried in this order; if no branch matches, the parameter stays where
            // it is.
            if (parameter.ValueGroupParent != null)
            {
                parameter.ValueGroupParent.RemoveDependentParameter(parameter);
            }
            else if (parameter.ParentIndependent is TextualParameter textParam)
            {
                textParam.DependentParameterList.Remove(parameter);
            }
            else if (parameter.ParentIndependent is NumericParameterEnumerative enumParam)
            {
                enumParam.DependentParameters.Remove(parameter);
            }
        }

        public static void Delete(this DependentParamTextValue value)
        {
            foreach (var depVal in value.ValueGroup.DependentTextualParameterList.SelectMany(dp => dp.DependentValues).Where(dv => dv.BaseValueDep.Equals(value)).ToList())
            {
                depVal.Delete();
            }

            value.ValueGroup.RemoveValue(value);
        }

        /// <summary>
        /// Breadth-first and lazy: the root comes first, then the children listed by each value
        /// group, level by level. Example: root R with a group listing A and B, and A with a group
        /// listing C, yields R, A, B, C.
        /// </summary>
        public static IEnumerable<DependentTextualParameter> GetParametersInSubtree(this DependentTextualParameter root)
        {
            Queue<DependentTextualParameter> queue = new Queue<DependentTextualParameter>();
            queue.Enqueue(root);

            while (queue.Any())
            {
                var param = queue.Dequeue();
                yield return param;

                foreach (var depVal in param.DependentValues.SelectMany(x => x.DependentTextualParameterList))
                {
                    queue.Enqueue(depVal);
                }
            }
        }

        static DependentTextualParameter AddToDependentParameterList(IList<DependentTextualParameter> dependentParameterList, string parameterShortName)
        {

            // Find or create: a second call with the same short name reuses the parameter and only
            // adds another value group to it.
            var dependent = dependentParameterList.SingleOrDefault(dp => dp.ShortName == parameterShortName);

            if (dependent == null)
            {
                dependent = new DependentTextualParameter
                {
                    ShortName = parameterShortName,
                    DependentValues = new List<DependentTextualParameterValueGroup>()
                };

                dependentParameterList.Add(dependent);
            }

            return dependent;
        }

        /// <summary>
        /// Sets the back-reference to the owning parameter and an empty value list; callers fill in
        /// ValueReference and the parent link.
        /// </summary>
        static DependentTextualParameterValueGroup CreateValueGroup(DependentTextualParameter dependentParameter)
        {
            return new DependentTextualParameterValueGroup
            {
                DependentParameter = dependentParameter,
                ValueList = new List<DependentParamTextValue>()
            };
        }
    }
}
