using System;
using System.Runtime.Serialization;

// Base of records saved with Serialization: writes and reads back its data fields
[Serializable]
public class DataSerializer<T> : ISerializable
{
    public DataSerializer()
    {
    }

    protected DataSerializer(SerializationInfo info, StreamingContext context)
    {
        var fields = Serialization.GetDataFields(GetType());
        foreach (SerializationEntry entry in info)
        {
            foreach (var field in fields)
            {
                if (field.Name != entry.Name) continue;
                if (entry.Value == null || field.FieldType.IsInstanceOfType(entry.Value)) field.SetValue(this, entry.Value);
                break;
            }
        }
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        foreach (var field in Serialization.GetDataFields(GetType()))
        {
            info.AddValue(field.Name, field.GetValue(this), field.FieldType);
        }
    }
}
