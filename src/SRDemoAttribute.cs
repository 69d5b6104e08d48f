/*
 * A property attribute that stores the one Type passed to its constructor.
 */
using System;
using UnityEngine;

public class SRDemoAttribute : PropertyAttribute
{
    public Type type;
    public SRDemoAttribute(Type type)
    {
        this.type = type;
    }
}
