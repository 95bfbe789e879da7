/*
 * Helpers for reading, writing and invoking members by name through reflection, including
 * non-public ones. Instance helpers search the object's runtime type, trying NonPublic before
 * Public. Private members declared on a base class are therefore not found. Static and constructor
 * helpers first locate a type by simple name in a given assembly. When a lookup misses, each
 * helper throws a plain Exception naming the member.
 */
using System;
using System.Reflection;

namespace System
{
    static class ReflectionExtension
    {
        /// <summary>
        /// Instance properties only; a non-public match wins over a public one of the same name.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(this object o, string FieldName)
        {
            // Find the source type

            Type sourceType = o.GetType();

            // Search Property (Private)

            PropertyInfo pi = sourceType.GetProperty(FieldName, BindingFlags.NonPublic | BindingFlags.Instance);

            // Search Property (Public)

            if (pi == null)
                pi = sourceType.GetProperty(FieldName, BindingFlags.Public | BindingFlags.Instance);

            // Not found so raise an exception

            if (pi == null)
                throw new Exception("Property not found in object - " + FieldName);

            return pi;
        }

        /// <summary>
        /// Reads through the getter with no index arguments, so indexers are not supported.
        /// </summary>
        public static object GetProperty(this object o, string FieldName)
        {
            PropertyInfo pi = GetPropertyInfo(o, FieldName);
            
            // Get Value

            return pi.GetValue(o, null);
        }

        /// <summary>
        /// Writes through the setter with no index arguments; the value must be assignable to the
        /// property type.
        /// </summary>
        public static void SetProperty(this object o, string FieldName, object newValue)
        {
            // Sets data through reflection

            // Find the property

            PropertyInfo pi = GetPropertyInfo(o, FieldName);

            // Set Value

            pi.SetValue(o, newValue, null);
        }

        /// <summary>
        /// Instance fields only, with the same NonPublic-then-Public order as properties.
        /// </summary>
        public static FieldInfo GetFieldInfo(this object o, string FieldName)
        {


            // Find the source type

            Type sourceType = o.GetType();

            // Search Field (Private)

            FieldInfo fi = sourceType.GetField(FieldName, BindingFlags.NonPublic | BindingFlags.Instance);

            // Search Field (Public)

            if (fi == null)
                fi = sourceType.GetField(FieldName, BindingFlags.Public | BindingFlags.Instance);

            // Not found so raise an exception

            if (fi == null)
                throw new Exception("Field not found in object - " + FieldName);



            return fi;
        }

        /// <summary>
        /// Automation chains these calls, for example appWorkspace.GetField("toolBar"), to reach
        /// private state.
        /// </summary>
        public static object GetField(this object o, string FieldName)
        {

            // Retrieves data through reflection

            // Find the field

            FieldInfo fi = GetFieldInfo(o, FieldName);

            // Get Value

            return fi.GetValue(o);
        }

        /// <summary>
        /// Writes the field directly; no property setter or validation runs.
        /// </summary>
        public static void SetField(this object o, string FieldName, object newValue)
        {
            // Sets data through reflection

            // Find the field

            FieldInfo fi = GetFieldInfo(o, FieldName);

            // Set Value

            fi.SetValue(o, newValue);
        }

        /// <summary>
        /// Matches the caller's exact parameter type list, so it can pick one overload among
        /// several of the same name.
        /// </summary>
        public static MethodInfo GetMethodInfo(this object o, string MethodName, Type[] types, params Object[] parameters)
        {
            // Finds a method of the current object

            // Find the source type

            Type sourceType = o.GetType();

            // Search Method (Private)

            MethodInfo mi = sourceType.GetMethod(MethodName, BindingFlags.NonPublic | BindingFlags.Instance,
                                                    null, types, null);

            // Search Method (Public)

            if (mi == null)
                mi = sourceType.GetMethod(MethodName, BindingFlags.Public | BindingFlags.Instance,
                                                    null, types, null);

            // Not found so raise an exception

            if (mi == null)
                throw new Exception("Method not found in object - " + MethodName);

            return mi;

        }

        /// <summary>
        /// Builds the type list from each argument's runtime type. RunMethod("LoadFile", path)
        /// gives [string]. A null argument makes GetType throw a NullReferenceException.
        /// </summary>
        public static MethodInfo GetMethodInfo(this object o, string MethodName, params Object[] parameters)
        {
            // With no arguments the array is empty, which matches a parameterless method.
            Type[] types = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                types[i] = parameters[i].GetType();


            return GetMethodInfo(o, MethodName, types, parameters);


        }

        /// <summary>
        /// Explicit types let a caller target a parameter that receives null or a base-typed
        /// parameter.
        /// </summary>
        public static object RunMethod(this object o, string MethodName, Type[] types, params Object[] parameters)
        {
            
            // Executes a method of the current object

          
            MethodInfo mi = GetMethodInfo(o, MethodName, types, parameters);

            return mi.Invoke(o, parameters);
        }

        /// <summary>
        /// Lookup and invocation use the same argument array, so the arguments must match the
        /// inferred types.
        /// </summary>
        public static object RunMethod(this object o, string MethodName, params Object[] parameters)
        {
           

            MethodInfo mi = GetMethodInfo(o, MethodName, parameters);

            return mi.Invoke(o, parameters);
        }

        /// <summary>
        /// Static fields only, found on the type that FindType returns.
        /// </summary>
        public static void SetStaticField(Assembly referenceAssembly, string TypeName, string FieldName, object NewValue)
        {
            Type type = FindType(referenceAssembly, TypeName);

            FieldInfo fi = type.GetField(FieldName, BindingFlags.Static | BindingFlags.NonPublic);
            if(fi == null) fi = type.GetField(FieldName, BindingFlags.Static | BindingFlags.Public);
            if (fi == null)
                throw new Exception("Field not found in class - " + FieldName);

            // The null target is used because the field is static.
            fi.SetValue(null, NewValue);
        }

        public static object GetStaticField(Assembly referenceAssembly, string TypeName, string FieldName)
        {
            Type type = FindType(referenceAssembly, TypeName);

            FieldInfo fi = type.GetField(FieldName, BindingFlags.Static | BindingFlags.NonPublic);
            if (fi == null) fi = type.GetField(FieldName, BindingFlags.Static | BindingFlags.Public);
            if (fi == null)
                throw new Exception("Field not found in class - " + FieldName);

            return fi.GetValue(null);
           
        }
        
        /// <summary>
        /// Infers parameter types from the arguments as the instance overload does, with the same
        /// failure on a null argument.
        /// </summary>
        public static object RunStaticMethod(Assembly referenceAssembly, string TypeName, string MethodName, params Object[] parameters)
        {
            Type type = FindType(referenceAssembly, TypeName);

            Type[] types = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                types[i] = parameters[i].GetType();

            MethodInfo mi = type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.NonPublic, null, types, null);
            if (mi == null) mi = type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public, null, types, null);
            
            if (mi == null)
                throw new Exception("Method not found in object base - " + MethodName);

            return mi.Invoke(null, parameters);

        }

        /// <summary>
        /// Automation uses this for CloseWorkspaceAction with one workspace argument, so the
        /// constructor taking that workspace's runtime type is chosen.
        /// </summary>
        public static object Construct(Assembly referenceAssembly, string TypeName, params object[] parameters)
        {
            Type t = FindType(referenceAssembly, TypeName);
            return Construct(t, parameters);
        }

        public static object Construct(this Type t, params object[] parameters)
        {

           

            Type[] types = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                types[i] = parameters[i].GetType();

            // Non-public instance constructors are tried first, then public ones.
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, types, null);
            if (ci == null) ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, types, null);
            
            if (ci == null)
                throw new Exception("Constructor not found in type for parameter types");

            return ci.Invoke(parameters);
        }



        /// <summary>
        /// Linear scan that compares simple names only and ignores namespaces. When two types share
        /// a name, the first returned by GetTypes wins. GetTypes itself can throw
        /// ReflectionTypeLoadException if some types fail to load.
        /// </summary>
        public static Type FindType(Assembly source, string TypeName)
        {

            Type[] types = source.GetTypes();

            foreach (Type type in types)
            {

                if (type.Name == TypeName)
                    return type;

            }

            throw new Exception("Type not found");


        }


    }
}
