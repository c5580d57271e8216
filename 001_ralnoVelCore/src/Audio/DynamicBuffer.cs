/*
 * Queues sample arrays in arrival order and returns them in fixed-size blocks, whatever sizes they
 * were added in. Add appends whole arrays. GetData takes samples from the front and splits an
 * array when a block ends inside it, keeping that array's tail queued first.
 */
using System.Collections.Generic;

namespace ralnoVel.Core.Audio;

public class DynamicBuffer
{
    /// <summary>
    /// Chunks in arrival order; the front chunk holds the oldest unread samples.
    /// </summary>
    private readonly List<short[]> _bufferArray = new List<short[]>();

    /// <summary>
    /// Sums every chunk on each read, so the cost grows with the number of queued chunks.
    /// </summary>
    public int DataLength
    {
        get
        {
            int l = 0;
            foreach (short[] b in _bufferArray)
            {
                l += b.Length;
            }

            return l;
        }
    }

    public void Add(short[] data)
    {
        _bufferArray.Add(data);
    }


    public short[] GetData(int length)
    {
        if (DataLength >= length)
        {
            // A single chunk of exactly the right size is handed over as is, without copying.
            if (_bufferArray.Count == 1 && _bufferArray[0].Length == length)
            {
                short[] result = _bufferArray[0];
                _bufferArray.RemoveAt(0);
                return result;
            }
            else
            {
                List<short[]> removingArrays = new List<short[]>();
                short[] result = new short[length];
                int lengthRequired = length;
                int lengthRequiredIndex = 0;
                for (int i = 0; i < _bufferArray.Count && lengthRequired > 0; i++)
                {
                    short[] array = _bufferArray[i];
                    int lengthAvailable = array.Length;
                    int copyLength = lengthAvailable < lengthRequired ? lengthAvailable : lengthRequired;
                    for (int j = 0; j < copyLength; j++)
                    {
                        result[j + lengthRequiredIndex] = array[j];
                    }

                    lengthRequiredIndex += copyLength;
                    removingArrays.Add(array);
                    // Example: chunks of 3 and 5 with 6 requested copy 3 then 3. The 2 left over
                    // are queued at the front, so the next read starts with them.
                    if (lengthAvailable > lengthRequired)
                    {
                        short[] tempShortArray = new short[lengthAvailable - copyLength];
                        for (int j = copyLength; j < lengthAvailable; j++)
                        {
                            tempShortArray[j - copyLength] = array[j];
                        }

                        _bufferArray.Insert(0, tempShortArray);
                    }

                    lengthRequired -= copyLength;
                }

                foreach (short[] shorts in removingArrays)
                {
                    _bufferArray.Remove(shorts);
                }

                return result;
            }
        }

        // Returns null, consuming nothing, when fewer samples than length are queued.
        return null;
    }
}
