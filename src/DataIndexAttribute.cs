using System;

// Marks a field that DataSerializer saves; a type without any marked field saves all its public fields
[AttributeUsage(AttributeTargets.Field)]
public class DataIndexAttribute : Attribute
{
}
