/*
 * Marks classes or structs; the constructor accepts any object and keeps nothing from it.
 */
using System;

namespace Lorvolin.FMGenetec.Sdk.Plugin
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class PluginProperty : Attribute
    {
        public PluginProperty( object obj)
        {

        }
        
    }
}
