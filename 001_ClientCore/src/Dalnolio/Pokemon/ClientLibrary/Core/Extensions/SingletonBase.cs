/*
 * Gives each type T one lazily created shared instance. The first read of Instance triggers the
 * static constructor of SingletonCreator, which builds the object by reflection once, with the
 * runtime's type initialization guarding it.
 */
using System;
using System.Reflection;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Extensions
{
    /// <summary>基类单例</summary>
    /// <typeparam name="T">单实例类</typeparam>
    public abstract class SingletonBase<T>  where T : class
    {
        protected SingletonBase() { }

        public static T Instance
        {
            get
            {
                return SingletonCreator.Instance;
            }
        }

        /// <summary>定义单实例静态类</summary>
        private static class SingletonCreator
        {
            internal static readonly T Instance;

            static SingletonCreator()
            {
                Instance = CreateInstance();
            }

            private static T CreateInstance()
            {

                // Only non-public parameterless constructors are searched, so a protected or
                // internal one matches too.
                var ctor = typeof(T).GetConstructor(
                            BindingFlags.Instance | BindingFlags.NonPublic,
                            null,
                            new Type[0],
                            null);
                // This throw happens inside a static constructor, so any read of Instance fails
                // with TypeInitializationException.
                if (ctor != null)
                    return ctor.Invoke(null) as T;
                else
                    throw new InvalidOperationException(
                        "The generic type T must have a private parameterless constructor.");
            
            }
        }
    }

}
