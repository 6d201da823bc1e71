/*
 * Helpers shared as a MonoSingleton. They decompose a 4x4 transform into translation, rotation and
 * scale, and mirror between right- and left-handed frames. They also convert Unity vectors and
 * quaternions to and from the serializable MVector3 and MQuaternion records that LayoutConfig
 * stores. Other helpers reinterpret floats as raw bytes, and a reflection-based deep copy is
 * included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using UnityEngine;

namespace VELDERA{
    /// <summary>
    /// Instance finds the component in the scene, or makes one on first use.
    /// </summary>
    public class Utils : common.MonoSingleton<Utils>
    {
        /// <summary>
        /// Translation is the last column of the matrix, made of m03, m13 and m23.
        /// </summary>
        public Vector3 ExtractTranslationFromMatrix(ref Matrix4x4 matrix)
        {
            Vector3 translate;
            translate.x = matrix.m03;
            translate.y = matrix.m13;
            translate.z = matrix.m23;
            return translate;
        }

        /// <summary>
        /// The third column serves as forward and the second column as up; LookRotation builds the
        /// rotation from their directions.
        /// </summary>
        public Quaternion ExtractRotationFromMatrix(ref Matrix4x4 matrix)
        {
            Vector3 forward;
            forward.x = matrix.m02;
            forward.y = matrix.m12;
            forward.z = matrix.m22;

            Vector3 upwards;
            upwards.x = matrix.m01;
            upwards.y = matrix.m11;
            upwards.z = matrix.m21;

            return Quaternion.LookRotation(forward, upwards);
        }

        /// <summary>
        /// Each axis scale is the length of its whole column; for an affine matrix the bottom entry
        /// is 0. Example: column 0 of (2,0,0,0) gives an x scale of 2, and a negative scale comes
        /// back positive.
        /// </summary>
        public Vector3 ExtractScaleFromMatrix(ref Matrix4x4 matrix)
        {
            Vector3 scale;
            scale.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
            scale.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
            scale.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;
            return scale;
        }

        /// <summary>
        /// Negates z to mirror across the XY plane; applying it twice returns the input.
        /// </summary>
        public Vector3 R2LPosition(Vector3 right)
        {
            return new Vector3(right.x, right.y, -right.z);
        }

        /// <summary>
        /// Matching rotation mirror: negates x and y, so (0.1, 0.2, 0.3, 0.9) becomes (-0.1, -0.2,
        /// 0.3, 0.9).
        /// </summary>
        public Quaternion R2LRotation(Quaternion quaternion)
        {
            return new Quaternion(-quaternion.x, -quaternion.y, quaternion.z, quaternion.w);
        }

        public Vector3 ChangeToVector3(MVector3 mVector3)
        {
            return new Vector3(mVector3.x, mVector3.y, mVector3.z);
        }

        public MVector3 ChangeToMVector3(Vector3 vector3)
        {
            MVector3 mVector3 = new MVector3();
            mVector3.x = vector3.x;
            mVector3.y = vector3.y;
            mVector3.z = vector3.z;
            return mVector3;
        }

        /// <summary>
        /// Builds a new MVector3 for each element in order; a null list throws on Count.
        /// </summary>
        public List<MVector3> ChangeToMVector3_list(List<Vector3> list)
        {
            MVector3[] mVector3_Array = new MVector3[list.Count];
            for (int i = 0; i < mVector3_Array.Length; i++)
            {
                mVector3_Array[i] = ChangeToMVector3(list[i]);
            }
            return mVector3_Array.ToList();
        }

        public List<Vector3> ChangeToVector3_list(List<MVector3> list)
        {
            Vector3[] vector3_Array = new Vector3[list.Count];
            for (int i = 0; i < vector3_Array.Length; i++)
            {
                vector3_Array[i] = ChangeToVector3(list[i]);
            }
            return vector3_Array.ToList();
        }

        public Quaternion ChangeToQuaternion(MQuaternion q)
        {
            return new Quaternion(q.x, q.y, q.z, q.w);
        }

        public MQuaternion ChangeToMQuaternion(Quaternion q)
        {
            MQuaternion mQuaternion = new MQuaternion();
            mQuaternion.x = q.x;
            mQuaternion.y = q.y;
            mQuaternion.z = q.z;
            mQuaternion.w = q.w;
            return mQuaternion;
        }
        /// <summary>
        /// Parses space-separated hexadecimal tokens, so "0A FF" gives bytes 10 and 255; a token
        /// above FF throws an overflow.
        /// </summary>
        public byte[] GetByteArray(string shex)
        {
            string[] subByte = shex.Split(' ');
            List<byte> bytearray = new List<byte>();
            foreach (string s in subByte)
            {
                bytearray.Add(Convert.ToByte(s, 16));
            }
            return bytearray.ToArray();
        }

        /// <summary>
        /// Copies the float's four bytes in memory order, so the result follows the machine's byte
        /// order.
        /// </summary>
        public unsafe byte[] ToByte(float data)
        {
            byte* bytePrt = (byte*)&data;

            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++) bytes[i] = *bytePrt++;

            return bytes;
        }

        /// <summary>
        /// Copies the bytes into the float in order; with fewer than four bytes, only the
        /// lowest-addressed bytes are filled and the rest stay zero.
        /// </summary>
        public unsafe float ToFloat(byte[] data)
        {
            float result = 0;

            fixed (byte* b = data)
            {
                byte* resultBytes = (byte*)&result;
                for (byte j = 0; j < data.Length; j++)
                {
                    resultBytes[j] = b[j];
                }
            }

            return result;
        }


        /// <summary>
        /// Float i occupies bytes 4i through 4i+3, so two floats give eight bytes.
        /// </summary>
        public unsafe byte[] ConvertToByteArray(float[] srcFloat)
        {
            int length = srcFloat.Length;
            int bytesInSingle = 4;
            byte[] dstByte = new byte[bytesInSingle * length];
            int offset = 0;
            for (int i = 0; i < length; i++)
            {
                float value = srcFloat[i];
                byte* bytePrt = (byte*)&value;
                offset = i * bytesInSingle;
                for (int j = 0; j < bytesInSingle; j++)
                {
                    dstByte[offset] = *bytePrt++;
                    offset++;
                }
            }
            return dstByte;
        }

        /// <summary>
        /// Inverse of ConvertToByteArray: yields length / 4 floats and ignores trailing bytes, so
        /// 10 bytes give two floats.
        /// </summary>
        public unsafe float[] ConvertToFloatArray(byte[] srcByte)
        {
            int bytesInSingle = 4;
            int length = srcByte.Length;
            int dstArrayL = length / bytesInSingle;
            float[] dstFloat = new float[dstArrayL];
            for (int i = 0; i < dstArrayL; i++)
            {
                float value = 0;
                byte* bytePrt = (byte*)&value;
                // The source array is pinned again for each float while its four bytes are copied.
                fixed (byte* b = srcByte)
                {
                    byte* src = b;
                    src += i * bytesInSingle;
                    for (int j = 0; j < bytesInSingle; j++)
                    {

                        bytePrt[j] = src[j];
                    }

                    dstFloat[i] = value;

                }
            }
            return dstFloat;


        }

        /// <summary>
        /// Same decoding as ConvertToFloatArray but static and into nullable slots; every slot gets
        /// a value.
        /// </summary>
        public static unsafe float?[] ConvertToNullAbleFloatArray(byte[] srcByte)
        {
            int bytesInSingle = 4;
            int length = srcByte.Length;
            int dstArrayL = length / bytesInSingle;
            float?[] dstFloat = new float?[dstArrayL];
            for (int i = 0; i < dstArrayL; i++)
            {
                float value = 0;
                byte* bytePrt = (byte*)&value;
                fixed (byte* b = srcByte)
                {
                    byte* src = b;
                    src += i * bytesInSingle;
                    for (int j = 0; j < bytesInSingle; j++)
                    {

                        bytePrt[j] = src[j];
                    }

                    dstFloat[i] = value;

                }
            }
            return dstFloat;


        }

        /// <summary>
        /// Strings and value types come back as the same value, so references held inside a struct
        /// stay shared. Arrays are copied element by element; other types need a parameterless
        /// constructor. An object met again (a cycle or a shared reference) maps to its one copy.
        /// A null obj throws at GetType. A field whose copy throws is silently left at its default.
        /// </summary>
        public T DeepCopy<T>(T obj, Dictionary<object, object> copies = null)
        {
            //如果是字符串或值类型则直接返回
            if (obj is string || obj.GetType().IsValueType) return obj;
            // The same dictionary is passed down the recursion, so each source object maps to
            // exactly one copy.
            if (copies == null) copies = new Dictionary<object, object>();
            if (copies.TryGetValue(obj, out object copied)) return (T)copied;

            if (obj is Array array)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                // The copy is registered before its elements are copied, so a cycle back to this
                // array returns the copy in progress instead of recursing forever.
                copies[obj] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    object item = array.GetValue(i);
                    arrayCopy.SetValue(item == null ? null : DeepCopy(item, copies), i);
                }
                return (T)(object)arrayCopy;
            }
            object retval = Activator.CreateInstance(obj.GetType());
            // Registered before the fields are filled, for the same cycle reason as arrays.
            copies[obj] = retval;
            // GetFields on the runtime type does not return private fields declared in base
            // classes, so those keep their default values in the copy.
            System.Reflection.FieldInfo[] fields = obj.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.FieldInfo field in fields)
            {
                try { field.SetValue(retval, DeepCopy(field.GetValue(obj), copies)); }
                catch { }
            }
            return (T)retval;
        }

    }




    /// <summary>
    /// Serializable x, y, z record used for layout position and scale; converted by ChangeToVector3
    /// and ChangeToMVector3.
    /// </summary>
    [DataContract]
    public class MVector3
    {
        [DataMember]
        public float x;

        [DataMember]
        public float y;

        [DataMember]
        public float z;

    }

    /// <summary>
    /// Serializable quaternion in x, y, z, w order, the same order ChangeToQuaternion passes to
    /// Unity's constructor.
    /// </summary>
    [DataContract]
    public class MQuaternion
    {
        [DataMember]
        public float x;

        [DataMember]
        public float y;

        [DataMember]
        public float z;

        [DataMember]
        public float w;
    }
}
