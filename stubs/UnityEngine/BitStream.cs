// Stand-in for UnityEngine's legacy BitStream (the engine is not on this machine): the stream handed to
// OnSerializeNetworkView; locally nothing is ever sent or received, so Serialize leaves its value as it is.
namespace UnityEngine
{
    public class BitStream
    {
        public bool isWriting
        {
            get { return true; }
        }

        public void Serialize(ref short value)
        {
        }

        public void Serialize(ref int value)
        {
        }

        public void Serialize(ref float value)
        {
        }

        public void Serialize(ref Vector3 value)
        {
        }

        public void Serialize(ref Quaternion value)
        {
        }
    }
}
