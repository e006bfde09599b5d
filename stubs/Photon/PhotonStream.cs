// Stand-in for Photon PUN's PhotonStream (PUN is not on this machine): the values a view's observed component
// serializes. A writing stream collects each value Serialize is given; a reading stream made from those values
// (new PhotonStream(false, written.ToArray())) hands them back in the same order.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    readonly bool m_Write;
    readonly List<object> m_Data;
    int m_ReadPos;

    public PhotonStream(bool write, object[] incomingData)
    {
        m_Write = write;
        m_Data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return m_Write; }
    }

    public object[] ToArray()
    {
        return m_Data.ToArray();
    }

    public void Serialize(ref int value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref short value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref float value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref Vector3 value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref Quaternion value)
    {
        SerializeValue(ref value);
    }

    // Reading past the last value leaves the variable as it is.
    void SerializeValue<T>(ref T value)
    {
        if (m_Write)
        {
            m_Data.Add(value);
        }
        else if (m_ReadPos < m_Data.Count)
        {
            value = (T)m_Data[m_ReadPos];
            m_ReadPos++;
        }
    }
}
