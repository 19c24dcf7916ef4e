/*
 * Converts objects of user-defined classes or structs to and from flat byte arrays by walking
 * their instance fields through reflection. SizeOf, Serialize and Deserialize all call GetFields
 * with the same binding flags. The byte layout is those fields laid end to end in that returned
 * order, with no padding or length prefixes. IsArrayType and SizeOfPrimitive define the supported
 * set: seven numeric types and their one-dimensional arrays. Multi-byte values go through
 * BitConverter, so byte order follows the running machine.
 */
#region Using Directives
using System;
using System.Linq;
using System.Text;
using System.Reflection;
#endregion
namespace Elneto.Utilities
{
    public sealed class SerializeAndDeserialize
    {
        //Calculates size of user defined data type structurs or classes
        public static int SizeOf(Type typeOfClassOrStruct)
        {
            // A fresh instance is needed because array lengths are not part of the type; they come
            // from whatever arrays the parameterless constructor leaves in the fields, and a
            // struct's default value leaves them null.
            Object theObject = Activator.CreateInstance(typeOfClassOrStruct);

            // Public and private instance fields are both counted, so hidden fields also take
            // space in the layout.
            FieldInfo[] fields = typeOfClassOrStruct.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            int totalBytesCount = 0;

            foreach (FieldInfo field in fields)
            {
                if (IsArrayType(field.FieldType))
                {
                    Array arrayObj = (Array)field.GetValue(theObject);
                    // A null array field adds nothing, just as Serialize and Deserialize read and
                    // write no bytes for it.
                    if (arrayObj != null)
                    {
                        int length = arrayObj.Length;
                        // For an array type SizeOfPrimitive returns the element size, so an int[]
                        // field of length 3 adds 3 * 4 = 12 bytes.
                        totalBytesCount += (length * SizeOfPrimitive(field.FieldType));
                    }
                }
                else
                {
                    // A field type outside the supported set makes SizeOfPrimitive throw, so
                    // SizeOf fails rather than returning a partial count.
                    totalBytesCount += SizeOfPrimitive(field.FieldType);
                }
            }
            return totalBytesCount;
        }

        //Deserialize byte array into user defined class or struct
        public static Object Deserialize(byte[] inputByteArray, Type typeOfClassOrStruct)
        {
            if (inputByteArray == null || typeOfClassOrStruct == null)
            {
                throw new System.ArgumentNullException("What do you want to deserialize from !!");
            }

            // As in SizeOf, the new instance supplies the array objects, and their existing
            // lengths decide how many bytes each array field consumes.
            Object theObject = Activator.CreateInstance(typeOfClassOrStruct);
            FieldInfo[] fields = typeOfClassOrStruct.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            int index = 0;

            foreach (FieldInfo field in fields)
            {
                Type fieldType = field.FieldType;
                Object value = null;

                // For an array type this is the element size, not the size of the whole array.
                int fieldSize = SizeOfPrimitive(fieldType);

                // Each scalar branch reads fieldSize bytes at the running index and advances by
                // the same amount; for fields byte, ushort, int the reads start at 0, 1 and 3, and
                // the index ends at 7.
                if (fieldType == typeof(byte))
                {
                    value = (byte)(inputByteArray[index]);
                    index += fieldSize;
                }
                else if (fieldType == typeof(ushort))
                {
                    value = (UInt16)(BitConverter.ToUInt16(inputByteArray, index));
                    index += fieldSize;
                }
                else if (fieldType == typeof(short))
                {
                    value = (Int16)(BitConverter.ToInt16(inputByteArray, index));
                    index += fieldSize;
                }
                else if (fieldType == typeof(uint))
                {
                    value = (UInt32)(BitConverter.ToUInt32(inputByteArray, index));
                    index += fieldSize;
                }
                else if (fieldType == typeof(int))
                {
                    value = (Int32)(BitConverter.ToInt32(inputByteArray, index));
                    index += fieldSize;
                }
                else if (fieldType == typeof(float))
                {
                    value = (float)(BitConverter.ToSingle(inputByteArray, index));
                    index += fieldSize;
                }
                else if (fieldType == typeof(double))
                {
                    value = (double)(BitConverter.ToDouble(inputByteArray, index));
                    index += fieldSize;
                }
                else if (IsArrayType(fieldType))
                {
                    // The array is filled in place rather than replaced, so a null array reads no
                    // bytes and the field is set back to null.
                    value = field.GetValue(theObject);
                    if (value != null)
                    {
                        Array arrayObj = (Array)value;

                        int length = arrayObj.Length;

                        // BlockCopy copies raw bytes into the array's memory and checks bounds
                        // first, so input that is too short throws here instead of partly filling
                        // the array.
                        System.Buffer.BlockCopy(inputByteArray, index, arrayObj, 0, length * fieldSize);
                        index += length * fieldSize;
                    }
                }
                else
                {
                    throw new System.NotImplementedException("Unsupported deserialize field : " + field.Name + " of type : " + fieldType);
                }
                field.SetValue(theObject, value);
            }
            // Every input byte must be consumed. Input longer than the layout throws here, while
            // input that is too short has already thrown from whichever read ran past the end.
            if (inputByteArray.Length != index)
                throw new IndexOutOfRangeException("Index is more INRANGE than needed. Array size " + inputByteArray.Length + " while, number of elements used " + (index + 1));
            return theObject;
        }

        //Serialize user defined class or struct into a byte array.
        public static byte[] Serialize(Object obj)
        {
            Type typeOfObj = obj.GetType();

            FieldInfo[] fields = typeOfObj.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            // The buffer size comes from SizeOf on a new instance of the type, so obj's array
            // fields are expected to have the same lengths as a freshly constructed one.
            byte[] outputByteArray = new byte[SizeOf(typeOfObj)];

            int outputByteArrayIndex = 0;

            foreach (FieldInfo field in fields)
            {
                Type fieldType = field.FieldType;
                byte[] bytes = null;
                // GetValue returns each field boxed, so the casts below must name the field's
                // exact type to unbox it.
                Object value = field.GetValue(obj);

                if (fieldType == typeof(byte))
                {
                    bytes = new byte[1];
                    bytes[0] = (byte)value;
                }
                else if (fieldType == typeof(UInt16))
                {
                    // GetBytes produces the value's bytes in the machine's byte order, mirroring
                    // the BitConverter reads in Deserialize.
                    bytes = BitConverter.GetBytes((UInt16)value);
                }
                else if (fieldType == typeof(Int16))
                {
                    bytes = BitConverter.GetBytes((Int16)value);
                }
                else if (fieldType == typeof(uint))
                {
                    bytes = BitConverter.GetBytes((UInt32)value);
                }
                else if (fieldType == typeof(int))
                {
                    bytes = BitConverter.GetBytes((Int32)value);
                }
                else if (fieldType == typeof(float))
                {
                    bytes = BitConverter.GetBytes((float)value);
                }
                else if (fieldType == typeof(double))
                {
                    bytes = BitConverter.GetBytes((double)value);
                }
                else if (IsArrayType(fieldType))
                {

                    Array arrayObj = (Array)value;
                    // A null array yields no bytes, so the following fields shift forward;
                    // Deserialize stays aligned only if its fresh instance also holds null in that
                    // field.
                    if (arrayObj != null)
                    {
                        int length = arrayObj.Length;
                        int fieldSize = SizeOfPrimitive(fieldType);
                        bytes = new byte[length * fieldSize];

                        System.Buffer.BlockCopy(arrayObj, 0, bytes, 0, length * fieldSize);

                    }
                }
                else
                {
                    throw new System.NotImplementedException("Unsupported deserialize field : " + field.Name + " of type : " + fieldType);
                }
                if (bytes != null)
                {
                    System.Buffer.BlockCopy(bytes, 0, outputByteArray, outputByteArrayIndex, bytes.Length);
                    outputByteArrayIndex += bytes.Length;
                }
            }
            return outputByteArray;
        }

        // Tells if a type is array type
        // Currently supported data types are byte, ushort, short, uint, int, float, double
        public static bool IsArrayType(Type primitiveType)
        {
            // Only these seven one-dimensional array types count. Any other array type, such as
            // long[], returns false and leads callers to their unsupported-type exception.
            if (primitiveType == typeof(byte[]) ||
                primitiveType == typeof(UInt16[]) ||
                primitiveType == typeof(Int16[]) ||
                primitiveType == typeof(UInt32[]) ||
                primitiveType == typeof(Int32[]) ||
                primitiveType == typeof(float[]) ||
                primitiveType == typeof(double[]))
                return true;
            return false;
        }

        // Calculates size of primitive data type.
        // Currently supported data types are byte, ushort, short, uint, int, float, double
        public static int SizeOfPrimitive(Type primitiveType)
        {
            int associatedBytesCount = 0;
            // Scalar and array forms share a branch, so callers get the element size for arrays
            // and multiply it by the array length themselves.
            if (primitiveType == typeof(byte)
                || primitiveType == typeof(byte[]))
            {
                associatedBytesCount = 1;
            }
            else if (primitiveType == typeof(UInt16)
                || primitiveType == typeof(Int16)
                || primitiveType == typeof(UInt16[])
                || primitiveType == typeof(Int16[]))
            {
                associatedBytesCount = 2;
            }
            else if (primitiveType == typeof(UInt32) ||
                primitiveType == typeof(Int32) ||
                primitiveType == typeof(float) ||
                primitiveType == typeof(UInt32[]) ||
                primitiveType == typeof(Int32[]) ||
                primitiveType == typeof(float[]))
            {
                associatedBytesCount = 4;
            }
            else if (primitiveType == typeof(double) ||
                primitiveType == typeof(double[]))
            {
                associatedBytesCount = 8;
            }
            else
            {
                // bool, long, char, decimal, nested classes or structs and every other type end up
                // here.
                throw new System.NotImplementedException("Unsupported field : " + primitiveType.Name + " of type : " + primitiveType);
            }

            return associatedBytesCount;
        }
    }
}
