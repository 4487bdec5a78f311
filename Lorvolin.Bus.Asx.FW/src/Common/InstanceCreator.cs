/*
 * Creates objects and looks up types by loading an assembly from a code base path and searching
 * only its first module for a class name. The two-argument FromName passes empty type and argument
 * arrays to the four-argument form. That form picks the public constructor whose parameter types
 * match the given types and invokes it with the given values.
 */
using System;
using System.Reflection;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// リフレクションでアセンブリのロード、クラスのインスタンス化を
    /// 行うクラス
    /// シングルトンパターンではない
    /// </summary>
    
    public sealed class InstanceCreator
    {
        /// <summary>
        /// デフォルトコンストラクタ。何もしていない
        /// </summary>

        private InstanceCreator()
        {
        }

        /// <summary>
        /// アセンブリ名とクラス名を与えればクラスのインスタンスを返す
        /// コンストラクタの引数無し
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public static object FromName(string assemblyName, string className)
        {
            return FromName(assemblyName, className, new Type[] { }, new object[] { });
        }

        /// <summary>
        /// アセンブリ名とクラス名、コンストラクタ情報を
        /// 与えればクラスのインスタンスを返す
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="className"></param>
        /// <param name="types"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static object FromName(string assemblyName, string className, Type[] types, object[] parameters)
        {
            AssemblyName asmblyName = new AssemblyName();
            // The assemblyName argument is used as a code base location for Assembly.Load, not as
            // an assembly display name.
            asmblyName.CodeBase = assemblyName;
            Module[] ms = Assembly.Load(asmblyName).GetModules(false);

            // With throwOnError set to true, GetType throws when the class is not in this module;
            // other modules of a multi-module assembly are not searched.
            Type t = ms[0].GetType(className, true);
            if (t != null)
            {
                // Looks up public instance constructors only; with an empty types array this is
                // the public parameterless constructor, and parameters must line up with types in
                // count and order.
                ConstructorInfo ci = t.GetConstructor(types);
                if (ci != null)
                {
                    return ci.Invoke(parameters);
                }
                throw new System.ArgumentException("指定されたコンストラクタが存在しない");
            }
            throw new System.ArgumentException("クラス名:" + className + "が不正");
         
        }

        /// <summary>
        /// アセンブリ名とクラス名から型情報を返す
        /// Typeクラスの詳しい使い方はMicrosoft(R)公式リファレンスまで
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public static System.Type GetTypeFromName(string assemblyName, string className)
        {
            AssemblyName asmblyName = new AssemblyName();
            asmblyName.CodeBase = assemblyName;
            // Same loading and lookup as FromName, but it returns the Type without creating an
            // instance.
            Module[] ms = Assembly.Load(asmblyName).GetModules(false);

            Type t = ms[0].GetType(className, true);
            if (t != null)
            {
                return t;
            }
            throw new System.ArgumentException("クラス名:" + className + "が不正");
        }

    }
}
