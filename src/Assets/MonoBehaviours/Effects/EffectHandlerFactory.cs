using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A custom attribute to be added to effects which indicates which handler they require.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class RegisterEffectHandlerAttribute : Attribute
{
    public RegisterEffectHandlerAttribute(Type handlerType) { HandlerType = handlerType; }
    public Type HandlerType { get; set; }
}


/// <summary>
/// A factory to reflectively make effect handlers from scriptableobject effects.
/// </summary>
public class EffectHandlerFactory
{
    private Dictionary<Type, Type> effectTypes
        = new Dictionary<Type, Type>();

    private static EffectHandlerFactory instance = null;

    private EffectHandlerFactory()
    { } // no-one should create this class but itself

    public static EffectHandlerFactory Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EffectHandlerFactory();
            }
            return instance;
        }
    }

    public EffectHandler GetHandler(Effect effect, GameObject target)
    {
        Type effectType = effect.GetType();
        var attribute = (RegisterEffectHandlerAttribute)Attribute
            .GetCustomAttribute(effectType, typeof(RegisterEffectHandlerAttribute));
        effectTypes[effectType] = attribute.HandlerType;

        ConstructorInfo constructor = 
            effectTypes[effectType].GetConstructor(new Type[] {effectType, typeof(GameObject)});

        return (EffectHandler)constructor.Invoke(new object[] { effect, target });
    }
}
