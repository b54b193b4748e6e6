// Stand-in for Xamarin.Android's Android.Runtime (JNIEnv, GeneratedEnum): JNI calls go to the bound C# object by reflection.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class JNIEnv
    {
        // Finds the Java method (hidden ones too) of the class by name; the signature is not checked.
        public static IntPtr GetMethodID(IntPtr jclass, string name, string signature)
        {
            var type = (Type)GCHandle.FromIntPtr(jclass).Target;
            var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase,
                null, Type.EmptyTypes, null);
            if (method == null)
            {
                throw new MissingMethodException(type.Name, name);
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc(method));
        }

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod)
        {
            var target = GCHandle.FromIntPtr(jobject).Target;
            var method = (MethodInfo)GCHandle.FromIntPtr(jmethod).Target;
            return (bool)method.Invoke(target, null);
        }
    }
}
