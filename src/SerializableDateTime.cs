using System;
using UnityEngine;

// JsonUtilityでDateTimeが読み込めないのでパッキングに使う構造体
[Serializable]
public class SerializableDateTime : ISerializationCallbackReceiver
{
    public DateTime Value;
    /// <summary>
    /// Only this string is saved. Value is rebuilt from it after loading.
    /// </summary>
    [SerializeField] private string text;

    public SerializableDateTime() : this(new DateTime())
    {
    }

    public SerializableDateTime(DateTime value)
    {
        Set(value);
    }

    /// <summary>
    /// Keeps whole seconds only, so milliseconds are lost in the saved text.
    /// </summary>
    const string Format = "yyyy-MM-dd HH:mm:ss";
    public static implicit operator SerializableDateTime(DateTime value)
    {
        return new SerializableDateTime(value);
    }

    private void Set(DateTime value)
    {
        Value = value;
        text = ToString();
    }

    /// <summary>
    /// If the text does not parse, the current Value is kept and the text is rewritten from it.
    /// </summary>
    public void OnAfterDeserialize()
    {
        DateTime result;
        if (DateTime.TryParse(text, out result))
        {
            Set(result);
        }
        else
        {
            Set(Value);
        }
    }

    public void OnBeforeSerialize()
    {
        text = ToString();
    }

    public override string ToString()
    {
        return Value.ToString(Format);
    }
}
