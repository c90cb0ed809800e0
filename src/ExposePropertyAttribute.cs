/*
 * Declares a marker attribute with no members that may be applied only to properties.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute { }
