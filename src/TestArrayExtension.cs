/*
 * Runs randomized checks on the int-array helpers from ArrayExtension. The public bool methods are
 * test cases: they return true on pass, and on failure set ErrorCode to a short message and return
 * false. Most cases wrap a lambda in TestXTimes, which runs it up to RANDOM_TEST_COUNT times. Each
 * run rebuilds the shared m_Array with GenerateRandomArray and snapshots it with CloneCurrent. It
 * then calls one helper, checks the result, and, for helpers that should not mutate their input,
 * compares m_Array to the snapshot with IsEqual. The *_NullTest cases call a helper on a null
 * array and check that it returns without throwing, plus its return values where it has any.
 */
using UnityEngine;
using System;
using ArrayExtension;

public class TestArrayExtension : ICodeTest
{
    /// <summary>
    /// Number of randomized runs per test case. Several tests also reuse it as the exclusive upper
    /// bound for a random count or index, giving values 0..99.
    /// </summary>
    public const int RANDOM_TEST_COUNT = 100;
    /// <summary>
    /// Shared working array that every randomized run overwrites through GenerateRandomArray. It
    /// may be null after GenerateRandomArray(-1), so later steps in those tests must handle null.
    /// </summary>
    int[] m_Array = null;
    public TestArrayExtension()
    { }
    /// <summary>
    /// Checks that MapMut writes the mapper's result back into each slot in index order.
    /// </summary>
    public bool MapMut_RandomData() 
    {
        Func<bool> test = ()=>
            {
                // A minimum length of 1 ensures the array is non-null and has at least one element
                // to map.
                GenerateRandomArray(1);
                int counter = -1;
                // counter starts at -1, so the successive calls return 0, 1, 2, ... Each slot
                // therefore ends up equal to its own index only if MapMut visits elements in order
                // and stores every result in place.
                m_Array.MapMut(x => ++counter);
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(m_Array[i] != i)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
                return true;
            };
        // Stops at the first failing run; ErrorCode then holds that run's message.
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Passes if MapMut on a null array returns without throwing.
    /// </summary>
    public bool MapMut_NullTest() 
    {
        int[] nullArray = null;
        nullArray.MapMut(x => 0);
        return true;
    }
    /// <summary>
    /// Checks that ReplaceFirst swaps only the first occurrence of a value, reports success, and
    /// reports false for a value that is absent.
    /// </summary>
    public bool ReplaceFirst_Random() 
    {
        Func<bool> test = ()=>
            {
                GenerateRandomArray(2);
                // Snapshot taken before the replacement, used to confirm that only one slot
                // changed.
                var validArray = CloneCurrent();
                
                int randomIndex = UnityEngine.Random.Range(0,m_Array.Length);
                int validValue = m_Array[randomIndex];
                // Values repeat in a random array, so the chosen value may first appear before the
                // random index; the loop moves randomIndex to that first occurrence. Example: [5,
                // 7, 5] with randomIndex 2 becomes randomIndex 0.
                for(int i=0; i< m_Array.Length; ++i)
                {
                    if(m_Array[i] == validValue)
                    {
                        randomIndex=i;
                        break;
                    }
                }
                // Adding 10 guarantees the replacement differs from the original value, so a
                // skipped write is detectable.
                int randomValue = validValue+10;
                
                var result = m_Array.ReplaceFirst(validValue, randomValue);
                
                // The array has only one slot to inspect: the first occurrence found above.
                if(result == false || m_Array[randomIndex] != randomValue)
                {
                    ErrorCode = "invalid negative result";
                    return false;
                }
                // Restoring the slot turns the array back into the snapshot if no other element
                // was touched. A replacement of a later duplicate would leave a difference and
                // fail the IsEqual check.
                m_Array[randomIndex] = validValue;
                
                if(IsEqual(m_Array, validArray) == false)
                {
                    ErrorCode = "data corrupted";
                    return false;
                }
                
                // Generated values are 1..100 and the replaced slot was restored, so 999 is never
                // present and ReplaceFirst must return false.
                result = m_Array.ReplaceFirst(999, 5);
                if(result == true)
                {
                    ErrorCode = "invalid positive result";
                    return false;
                }

                return true;
            };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Passes if ReplaceFirst on a null array returns false without throwing.
    /// </summary>
    public bool ReplaceFirst_NullTest() 
    {
        int[] nullArray = null;
        bool b = nullArray.ReplaceFirst(0,0);
        if(b == true)
        {
            ErrorCode = "invalid positive result";
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same checks as ReplaceFirst_Random, plus the out index: it must equal the first occurrence's
    /// position on success and -1 when the value is absent.
    /// </summary>
    public bool ReplaceFirst_IndexOut() 
    {
        Func<bool> test = ()=>
            {
                GenerateRandomArray(2);
                int index;
                var validArray = CloneCurrent();

                int randomIndex = UnityEngine.Random.Range(0,m_Array.Length);
                int validValue = m_Array[randomIndex];
                for(int i=0; i< m_Array.Length; ++i)
                {
                    if(m_Array[i] == validValue)
                    {
                        randomIndex=i;
                        break;
                    }
                }
                int randomValue = validValue+10;
                
                // The out index must point at the first occurrence, which is randomIndex after the
                // search loop.
                var result = m_Array.ReplaceFirst(validValue, randomValue, out index);
                
                if(result == false || m_Array[randomIndex] != randomValue)
                {
                    ErrorCode = "invalid negative result";
                    return false;
                }
                if(index != randomIndex)
                {
                    ErrorCode = "invalid index result";
                    return false;
                }
                m_Array[randomIndex] = validValue;
                
                if(IsEqual(m_Array, validArray) == false)
                {
                    ErrorCode = "data corrupted";
                    return false;
                }
                
                // 999 cannot occur in values of 1..100, so the out index must be -1 and the result
                // false.
                result = m_Array.ReplaceFirst(999, 5, out index);
                if(index != -1)
                {
                    ErrorCode = "index must be -1";
                    return false;
                }
                if(result == true)
                {
                    ErrorCode = "invalid positive result";
                    return false;
                }

                return true;
            };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// On a null array, ReplaceFirst with an out index must return false and set the index to -1.
    /// </summary>
    public bool ReplaceFirst_IndexOut_NullTest() 
    {
        int index;
        int[] nullArray = null;
        bool b = nullArray.ReplaceFirst(0,0, out index);
        if(b == true)
        {
            ErrorCode = "invalid positive result";
            return false;
        }
        if(index != -1)
        {
            ErrorCode = "index must be -1";
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Swap exchanges exactly the two given slots and leaves every other element
    /// unchanged.
    /// </summary>
    public bool Swap_Random()
    {
        Func<bool> test = ()=>
            {
                GenerateRandomArray(2);
                int first = 0, second = 0;
                
                // Random.Range(0, 100) modulo the length always yields a valid index. The length
                // is at least 2 here, but indexA and indexB can still coincide. In that case the
                // swap must leave the array unchanged, and the checks below still hold.
                int indexA = UnityEngine.Random.Range(0,RANDOM_TEST_COUNT)%m_Array.Length;
                int indexB = UnityEngine.Random.Range(0,RANDOM_TEST_COUNT)%m_Array.Length;
                // Snapshot is taken before the swap; the two slots are then patched into it by
                // hand to form the expected array.
                var validArray = CloneCurrent();
                
                first = m_Array[indexA];
                second = m_Array[indexB];
                m_Array.Swap(indexA, indexB);
                
                if(first != m_Array[indexB] || second != m_Array[indexA])
                {
                    ErrorCode = "invalid result";
                    return false;
                }
                
                // Write order matters when indexA equals indexB. In that case the second write
                // overwrites the first with the same value, matching the swapped array.
                validArray[indexA] = second;
                validArray[indexB] = first;
                if(IsEqual(m_Array, validArray) == false)
                {
                    ErrorCode = "data corrupted";
                    return false;
                }
                return true;
            };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Passes if Swap on a null array returns without throwing.
    /// </summary>
    public bool Swap_NullTest()
    {
        int[] nullArray = null;
        nullArray.Swap(0,0);
        return true;
    }
    /// <summary>
    /// Contains no checks and returns true unconditionally.
    /// </summary>
    public bool _()
    {
        return true;
    }
    /// <summary>
    /// Checks that Add returns a new array with lhs followed by rhs, and leaves both inputs
    /// unchanged. Either input may be null.
    /// </summary>
    public bool Add_FullRandom()
    {
        Func<bool> testBinary = ()=>
        {
            // With -1, each of the two generated arrays is null about half the time, so all four
            // null/non-null combinations occur across the runs.
            GenerateRandomArray(-1);
            var lhs  = CloneCurrent();
            var lhsC = CloneCurrent();
            GenerateRandomArray(-1);
            // rhs aliases m_Array itself, while lhs is a separate copy. rhsC is the snapshot for
            // the right side.
            var rhs  = m_Array;
            var rhsC = CloneCurrent();
            
            var output = lhs.Add(rhs);
            
            if (output == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (IsEqual(lhs, lhsC) == false)
            {
                ErrorCode = "left data corrupted";
                return false;
            }
            if (IsEqual(rhs, rhsC) == false)
            {
                ErrorCode = "right data corrupted";
                return false;
            }
            // The output length must be the sum of both input lengths, as measured by GetLength.
            if (output.GetLength() != (lhs.GetLength()+rhs.GetLength()) )
            {
                ErrorCode = "invalid output size";
                return false;
            }
            if (lhs != null)
            {
                for (int i = 0; i < lhs.Length; ++i)
                {
                    if (output[i] != lhs[i])
                    {
                        ErrorCode = "invalid left half";
                        return false;
                    }
                }
            }
            if (rhs != null)
            {
                int i = 0;
                // The right half starts right after the left part's elements. Example: lhs length
                // 3 and rhs [8, 9] require output[3] == 8 and output[4] == 9.
                int j = lhs.GetLength();
                while ( i < rhs.Length )
                {
                    if (output[j] != rhs[i])
                    {
                        ErrorCode = "invalid right half";
                        return false;
                    }
                    i++;
                    j++;
                }
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, testBinary))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Count returns the number of elements matching a predicate and does not modify
    /// the array.
    /// </summary>
    public bool Count_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int validCount = 0;
            // The marker is 1..100 and never 0, so the zero filler can never be counted by
            // mistake.
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    // About 5% of slots get the marker; all others are cleared to 0. validCount
                    // tallies the expected answer while the array is filled.
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        validCount += 1;
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            
            // The expected count is compared against Count with an equality predicate.
            if(validCount != m_Array.Count((x)=>x==marker))
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same check as Count_FullRandom but through CountNotNull. The array may be null, in which
    /// case validCount stays 0.
    /// </summary>
    public bool CountNotNull_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int validCount = 0;
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        validCount += 1;
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            
            // On an int array, the expected count is just the number of marker slots, as with
            // Count.
            if(validCount != m_Array.CountNotNull((x)=>x==marker))
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks the index-aware Count overload: the count must be correct, and every index passed
    /// with a matching element must point at that element in m_Array.
    /// </summary>
    public bool Count_Index_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int validCount = 0;
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        validCount += 1;
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            
            bool indexCorrupted = false;
            // Index errors are recorded in a flag rather than returned immediately, so the count
            // comparison and the mutation check still run first.
            if (validCount != m_Array.Count((x, i) =>
                {
                    if (x == marker)
                    {
                        // A matching x at index i must equal m_Array[i]; a mismatch means the
                        // overload passed a wrong index.
                        if (m_Array[i] != marker)
                        {
                            indexCorrupted = true;
                        }
                        return true;
                    }
                    return false;
                }))
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (indexCorrupted == true)
            {
                ErrorCode = "index corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Contains finds a planted value and leaves the array unchanged.
    /// </summary>
    public bool Contains_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            
            // The marker is 999..9998, outside the generated 1..100 range, so it is present only
            // where it was planted.
            var marker = UnityEngine.Random.Range(999,9999);
            bool isValid = false;

            if(m_Array.GetLength()>0)
            {
                m_Array[UnityEngine.Random.Range(0,m_Array.Length)] = marker;
                isValid = true;
            }

            var validArray = CloneCurrent();

            // The check applies only when a marker was planted (non-empty array). For null or
            // empty arrays the Contains result is not checked.
            if(!m_Array.Contains(marker) && isValid == true)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Convert maps each element through a selector into a new array of the same
    /// length, here int to bool, without changing the source.
    /// </summary>
    public bool Convert_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            // The selector tests evenness, so the result is true where the source element is even.
            // Example: [3, 4] must map to [false, true].
            var result = m_Array.Convert(i=>i%2==0);
            if (result.GetLength() != m_Array.GetLength())
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (m_Array != null)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    // Each result slot is compared against the selector applied to the matching
                    // source element.
                    if (result[i] != (m_Array[i] % 2 == 0))
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Drop returns a new array without the first count elements and leaves the source
    /// unchanged.
    /// </summary>
    public bool Drop_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            // count (0..99) can exceed the array length, which exercises the case where everything
            // is dropped.
            var count = UnityEngine.Random.Range(0, RANDOM_TEST_COUNT);
            var result = m_Array.Drop(count);
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            // Expected length is the source length minus count, clamped at 0. Example: length 5
            // with count 7 gives 0, and length 5 with count 2 gives 3.
            if (result.GetLength() != Mathf.Max(m_Array.GetLength()-count,0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                // result[i] must equal m_Array[count + i]; j walks the source from the first kept
                // element.
                for(int i=0, j= count; i< result.Length; ++j,++i)
                {
                    if (result[i] != m_Array[j])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that DropRight removes count elements from the end, keeps the leading ones in order,
    /// and leaves the source unchanged.
    /// </summary>
    public bool DropRight_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            var count = UnityEngine.Random.Range(0, RANDOM_TEST_COUNT);
            var result = m_Array.DropRight(count);
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (result.GetLength() != Mathf.Max(m_Array.GetLength() - count, 0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                // The kept elements are the source's prefix, so indexes line up directly.
                for(int i=0; i< result.Length; ++i)
                {
                    if (result[i] != m_Array[i])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Exists returns true when some element matches the predicate, using a planted
    /// marker, and does not modify the array.
    /// </summary>
    public bool Exists_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int marker = UnityEngine.Random.Range(999,9999);
            bool isValid = false;
            if(m_Array.GetLength()>0)
            {
                m_Array[UnityEngine.Random.Range(0,m_Array.Length)] = marker;
                isValid = true;
            }
            var validArray = CloneCurrent();
             
            // As in Contains_FullRandom, only the planted case is checked; arrays with no marker
            // are not tested for a false result.
            if(!m_Array.Exists((x)=>x==marker) && isValid == true)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Filter keeps exactly the elements that satisfy the predicate and leaves the
    /// source unchanged.
    /// </summary>
    public bool Filter_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int marker = 0;
            for (int i = 0; i < m_Array.GetLength(); ++i)
            {
                if (UnityEngine.Random.value > 0.95f)
                {
                    // Random.Range(201, 999) gives 201..998, always above the 200 threshold, while
                    // untouched elements stay 1..100. marker counts how many elements Filter must
                    // remove.
                    m_Array[i] = UnityEngine.Random.Range(201, 999);
                    marker++;
                }
            }
            var validArray = CloneCurrent();
            
            // The predicate keeps values up to 200, i.e. every original element and none of the
            // planted ones.
            var result = m_Array.Filter((x) => x <= 200);
            
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            // Expected length equals the source length minus the planted count. Example: 40
            // elements with 2 planted leave 38.
            if (result.GetLength() != Mathf.Max(m_Array.GetLength() - marker, 0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                for(int i=0; i< result.Length; ++i)
                {
                    if (result[i] > 200)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same check as Filter_FullRandom, through FilterNotNull.
    /// </summary>
    public bool FilterNotNull_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int marker = 0;
            for (int i = 0; i < m_Array.GetLength(); ++i)
            {
                if (UnityEngine.Random.value > 0.95f)
                {
                    m_Array[i] = UnityEngine.Random.Range(201, 999);
                    marker++;
                }
            }
            var validArray = CloneCurrent();
            
            // For int elements the expected result matches Filter: all elements of 200 or less.
            var result = m_Array.FilterNotNull((x) => x <= 200);
            
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (result.GetLength() != Mathf.Max(m_Array.GetLength() - marker, 0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                for(int i=0; i< result.Length; ++i)
                {
                    if (result[i] > 200)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same check as Filter_FullRandom using the overload whose predicate also receives the
    /// element's index.
    /// </summary>
    public bool Filter_Index_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            int marker = 0;
            for (int i = 0; i < m_Array.GetLength(); ++i)
            {
                if (UnityEngine.Random.value > 0.95f)
                {
                    m_Array[i] = UnityEngine.Random.Range(201, 999);
                    marker++;
                }
            }
            var validArray = CloneCurrent();
            bool badIndex = false;
            // The predicate flags any call where x does not equal m_Array[i], which would mean the
            // index passed does not belong to the element.
            var result = m_Array.Filter((x, i) =>
            {
                if (m_Array[i] != x)
                {
                    badIndex = true;
                }
                return x <= 200;
            });
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (badIndex == true)
            {
                ErrorCode = "index corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (result.GetLength() != Mathf.Max(m_Array.GetLength() - marker, 0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                for (int i = 0; i < result.Length; ++i)
                {
                    if (result[i] > 200)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Checks that Find returns the element matching the predicate when exactly one element can
    /// match.
    /// </summary>
    public bool Find_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            bool isValid = false;
            // The marker is 201..998, so it is the only value above 200 once planted; unplanted
            // arrays hold only 1..100.
            int marker = UnityEngine.Random.Range(201,999);
            
            if(m_Array.GetLength()>0 && UnityEngine.Random.value>0.5f)
            {
                isValid = true;
                m_Array[UnityEngine.Random.Range(0,m_Array.Length)] = marker;
            }
            var validArray = CloneCurrent();
            // Only the planted case, about half of the non-empty runs, is checked. What Find
            // returns when nothing matches is not checked.
            var result = m_Array.Find((x) => x > 200);
            
            // Since only one element can exceed 200, any other return value fails.
            if (isValid == true && result != marker)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that FindFirst returns the index of the first occurrence of a value, or -1 when it is
    /// absent.
    /// </summary>
    public bool FindFirst_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int validIndex = -1;
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        // Only the first marker position is recorded; later markers must not
                        // change the expected index.
                        if (validIndex == -1)
                        {
                            validIndex = i;
                        }
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            
            // For a null or empty array, or one with no marker, the expected index stays -1.
            if (validIndex != m_Array.FindFirst(marker))
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that FindLast returns the index of the last occurrence of a value, or -1 when it is
    /// absent.
    /// </summary>
    public bool FindLast_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int validIndex = -1;
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        // Overwriting on every hit leaves validIndex at the last marker position.
                        validIndex = i;
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            
            if (validIndex != m_Array.FindLast(marker))
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks ForAll with a zero-equality predicate on an array of zeros with occasional markers.
    /// </summary>
    public bool ForAll_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            bool equal = false;
            int marker = UnityEngine.Random.Range(1,101);
            
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if(UnityEngine.Random.value>0.95f)
                    {
                        m_Array[i] = marker;
                        // equal records whether at least one non-zero marker was written, i.e.
                        // whether some element fails the predicate.
                        equal = true;
                    }
                    else
                    {
                        m_Array[i] = 0;
                    }
                }
            }
            var validArray = CloneCurrent();
            var result = m_Array.ForAll((x) => x == 0);
            
            // For a non-empty array, ForAll must be true exactly when no marker was placed, so
            // result must be the opposite of equal. Example: [0, 0] gives equal false and requires
            // result true.
            if(m_Array.GetLength() > 0 && equal == result)
            {
                ErrorCode = "invalid result";
                return false;
            }
            
            // For a null or empty array the test requires ForAll to return false.
            if(m_Array.GetLength() == 0 && result == true)
            {
                ErrorCode = "invalid result";
                return false;
            }
            
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that ForEach visits every element once, by comparing a running sum against a plain
    /// loop sum.
    /// </summary>
    public bool Foreach_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int arSum = 0;
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    arSum += m_Array[i];
                }
            }
            var validArray = CloneCurrent();
            int testSum = 0;
            // The lambda captures testSum, so the sum accumulates across all callbacks. A null
            // array must produce no callbacks and a sum of 0.
            m_Array.ForEach(x=>{testSum+=x;});
            if (testSum != arSum)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same sum check with the index-aware ForEach, plus a check that each index passed matches its
    /// element.
    /// </summary>
    public bool Foreach_Index_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            int arSum = 0;
            if (m_Array.GetLength() > 0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    arSum += m_Array[i];
                }
            }
            var validArray = CloneCurrent();
            int testSum = 0;
            bool indexCorrupted = false;
            // Index mismatches set a flag instead of throwing, so the sum check runs before the
            // index check.
            m_Array.ForEach((x,i) =>
            {
                if (m_Array[i] != x)
                {
                    indexCorrupted = true;
                }
                testSum += x;
            });
            if (testSum != arSum)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (indexCorrupted == true)
            {
                ErrorCode = "index corrupted";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };

        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same sum check through ForEachNotNull. Int elements can never be null, so every element must
    /// be visited.
    /// </summary>
    public bool Foreach_NotNull_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int arSum = 0;
            if(m_Array.GetLength()>0)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    arSum += m_Array[i];
                }
            }
            var validArray = CloneCurrent();
            int testSum = 0;
            // The sum must equal the plain loop sum, so no element may be skipped.
            m_Array.ForEachNotNull(x=>{testSum+=x;});
            if (testSum != arSum)
            {
                ErrorCode = "invalid result";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };

        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that MapImut returns a new mapped array of the same length and leaves the source
    /// unchanged, unlike MapMut.
    /// </summary>
    public bool MapImut_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            // The mapper takes each value modulo 2; values are 1..100, so results are 0 or 1.
            var result = m_Array.MapImut(i=>i%2);
            
            if(result.GetLength() != m_Array.GetLength())
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if(m_Array != null)
            {
                for(int i=0; i<m_Array.Length;++i)
                {
                    if(result[i] != m_Array[i]%2)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }

            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that RemoveAt returns a copy without the element at the given index and leaves the
    /// source unchanged.
    /// </summary>
    public bool RemoveAt_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            // The index is 0..99 and can be at or past the end of the array.
            var count = UnityEngine.Random.Range(0, RANDOM_TEST_COUNT);
            var result = m_Array.RemoveAt(count);
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (m_Array != null)
            {
                // Elements before the removed index must stay in place; the length bound covers
                // indexes past the end.
                for (int i = 0; i < m_Array.Length && i < count; ++i)
                {
                    if (result[i] != m_Array[i])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
                // Elements after the removed index must shift left by one. Example: removing index
                // 1 from [4, 5, 6] requires result [4, 6]. If count is at or past the last index,
                // this loop does not run.
                for (int i = count; i < (m_Array.Length - 1); ++i)
                {
                    if (result[i] != m_Array[i+1])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that RemoveAllS removes every occurrence of a value and leaves the source unchanged.
    /// </summary>
    public bool RemoveAll_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int marker = 0;
            for (int i = 0; i < m_Array.GetLength(); ++i)
            {
                if (UnityEngine.Random.value > 0.95f)
                {
                    // About 5% of slots become 1 and the rest become 0; marker counts the 1s that
                    // must be removed.
                    m_Array[i] = 1;
                    marker++;
                }
                else
                {
                    m_Array[i] = 0;
                }
            }
            var validArray = CloneCurrent();
            
            // The value to remove is 1, so the result must contain only the zeros.
            var result = m_Array.RemoveAllS(1);
            
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            // Expected length equals the source length minus the number of 1s.
            if (result.GetLength() != Mathf.Max(m_Array.GetLength() - marker, 0))
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (result.GetLength() > 0)
            {
                for(int i=0; i< result.Length; ++i)
                {
                    if (result[i] != 0)
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Resize returns a new array of exactly the requested length that starts with the
    /// source's elements, and leaves the source unchanged.
    /// </summary>
    public bool Resize_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            var resultCount = UnityEngine.Random.Range(0, RANDOM_TEST_COUNT);
            // Only the overlap can be compared: the shorter of the source and target lengths.
            // Example: source 10, target 4 compares 4 elements; source 3, target 50 compares 3.
            var validCount = Mathf.Min( m_Array.GetLength(), resultCount );
            var result = m_Array.Resize(resultCount);
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            if (result == null)
            {
                ErrorCode = "null result";
                return false;
            }
            // The result length must equal the request whether it shrinks, grows, or starts from
            // null.
            if (result.GetLength() != resultCount)
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            if (validCount > 0)
            {
                for(int i=0; i< validCount; ++i)
                {
                    if (result[i] != m_Array[i])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that SelectRandom returns an element of the array that satisfies the predicate, or a
    /// value that is not in the array otherwise.
    /// </summary>
    public bool SelectRandom_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            // The predicate accepts values below 50; generated values are 1..100, so a match
            // exists in most non-empty arrays.
            var result = m_Array.SelectRandom(x=>x<50);
            bool valid = false;
            if (m_Array != null)
            {
                for (int i = 0; i < m_Array.Length; ++i)
                {
                    if (m_Array[i] == result)
                    {
                        valid = true;
                        break;
                    }
                }
            }
            // Generated values are never 0, so a positive result must be found in the array and a
            // result of 0 or less must not be. Example: when no element is below 50, the result
            // must be 0 or less.
            if ( valid != (result > 0))
            {
                ErrorCode = "invalid result";
                return false;
            }
            // A returned value of 50 or more would violate the predicate.
            if (result >= 50)
            {
                ErrorCode = "broken condition";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that SelectRandomIndex returns an in-range index whose element satisfies the
    /// predicate, or -1.
    /// </summary>
    public bool SelectRandom_Index_FullRandom()
    {
        Func<bool> test = () =>
        {
            GenerateRandomArray(-1);
            var validArray = CloneCurrent();
            var index = m_Array.SelectRandomIndex(x=>x<50);
            // Any index at or past the array length fails, including a non-negative index on a
            // null or empty array.
            if(index >= m_Array.GetLength())
            {
                ErrorCode = "invalid index";
                return false;
            }
            // An index of -1 is exempt from the element check. The test does not require -1 when
            // no element matches.
            if (index != -1 && m_Array[index] >= 50)
            {
                ErrorCode = "broken condition";
                return false;
            }
            if (IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that Split partitions the array into matching and non-matching elements without
    /// losing any or changing the source.
    /// </summary>
    public bool Split_FullRandom()
    {
        Func<bool> test = ()=>
        {
            GenerateRandomArray(-1);
            int marker = 0;
            for (int i = 0; i < m_Array.GetLength(); ++i)
            {
                if (UnityEngine.Random.value > 0.95f)
                {
                    m_Array[i] = 1;
                    marker++;
                }
                else
                {
                    m_Array[i] = 0;
                }
            }
            var validArray = CloneCurrent();
            
            // The predicate matches zeros; the 1s, placed in about 5% of slots, must go to the
            // second part.
            var result = m_Array.Split((x)=>x==0);
            
            if(IsEqual(m_Array, validArray) == false)
            {
                ErrorCode = "data corrupted";
                return false;
            }
            // Even for a null or empty source, Split must return two non-null arrays.
            if (result == null || result[0] == null || result[1] == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (m_Array.GetLength() != result[0].Length+result[1].Length)
            {
                ErrorCode = "invalid result dimension";
                return false;
            }
            // result[0] holds the elements that satisfy the predicate, so it may contain only
            // zeros.
            for(int i=0; i<result[0].Length; ++i)
            {
                if(result[0][i] != 0)
                {
                    ErrorCode = "invalid positive result";
                    return false;
                }
            }
            // result[1] holds the elements that fail the predicate, so it must contain no zeros.
            for(int i=0; i<result[1].Length; ++i)
            {
                if(result[1][i] == 0)
                {
                    ErrorCode = "invalid negative result";
                    return false;
                }
            }
            return true;
        };
        if (!TestXTimes(RANDOM_TEST_COUNT, test))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that SyncLength returns an array sized like rhs and starting with lhs's elements, and
    /// leaves both inputs unchanged.
    /// </summary>
    public bool SyncLength_FullRandom()
    {
        Func<bool> testBinary = ()=>
        {
            GenerateRandomArray(-1);
            var lhs  = CloneCurrent();
            // lhs is the argument and lhsC its untouched snapshot; both are separate copies of the
            // first array.
            var lhsC = CloneCurrent();
            GenerateRandomArray(-1);
            // rhs aliases m_Array, so the second GenerateRandomArray call does not affect lhs.
            var rhs  = m_Array;
            var rhsC = CloneCurrent();
            
            var output = lhs.SyncLength(rhs);
            
            if (output == null)
            {
                ErrorCode = "null result";
                return false;
            }
            if (IsEqual(lhs, lhsC) == false)
            {
                ErrorCode = "left data corrupted";
                return false;
            }
            if (IsEqual(rhs, rhsC) == false)
            {
                ErrorCode = "right data corrupted";
                return false;
            }
            // The output length follows rhs, not lhs. Example: lhs length 7 with rhs length 3
            // gives 3.
            if (output.GetLength() != rhs.GetLength())
            {
                ErrorCode = "invalid output size";
                return false;
            }
            // Only the shared prefix is compared; positions beyond lhs's length are not checked.
            int min = Mathf.Min(output.GetLength(), lhs.GetLength());
            if (min > 0)
            {
                for (int i = 0; i < min; ++i)
                {
                    if (output[i] != lhs[i])
                    {
                        ErrorCode = "invalid result";
                        return false;
                    }
                }
            }
            return true;
        };
        
        if (!TestXTimes(RANDOM_TEST_COUNT, testBinary))
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Fills m_Array with a random length from minCount to 100 and values 1..100, since
    /// Random.Range with ints excludes its upper bound. A negative minCount allows a null or empty
    /// array.
    /// </summary>
    void GenerateRandomArray(int minCount = 1)
    {
        // A negative minCount makes the array null with about even odds. Otherwise the minimum
        // becomes 0, so empty arrays also occur.
        if(minCount < 0)
        {
            if(UnityEngine.Random.value > 0.5f)
            {
                m_Array = null;
                return;
            }
            minCount = 0;
        }
        
        // The upper bound of 101 is exclusive, so the length is at most 100.
        m_Array = new int[UnityEngine.Random.Range(minCount, 101)];
        for (int i = 0; i < m_Array.Length; ++i)
        {
            // Values are never 0 or above 100. Tests use 0 as a filler and values above 200 or
            // 999+ as markers that cannot collide with generated data.
            m_Array[i] = UnityEngine.Random.Range(1, 101);
        }
    }
    /// <summary>
    /// Returns an element-by-element copy of m_Array, or null when it is null. The tests use it as
    /// a snapshot for comparison and to build independent inputs.
    /// </summary>
    int[] CloneCurrent()
    {
        if (m_Array == null)
        {
            return null;
        }
        var clone = new int[m_Array.Length];
        for(int i = 0; i < m_Array.Length; ++i)
        {
            clone[i] = m_Array[i];
        }
        return clone;
    }
    /// <summary>
    /// Runs test up to times times and returns false at the first failing run, so later runs do not
    /// overwrite ErrorCode.
    /// </summary>
    bool TestXTimes(int times, Func<bool> test)
    {
        for(int i=0; i<times; ++i)
        {
            // Each run regenerates m_Array itself, so runs do not depend on each other's data.
            if (!test())
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Compares two arrays by length and element values. The reference check at the top treats the
    /// same instance, including two nulls, as equal.
    /// </summary>
    bool IsEqual(int[] lhs, int[] rhs)
    {
        // This covers both the aliased case and the both-null case before any Length access.
        if (lhs == rhs)
        {
            return true;
        }
        if(lhs == null && rhs == null)
        {
            return true;
        }
        // Arrays of different lengths are unequal regardless of their contents.
        if(lhs.Length != rhs.Length)
        {
            return false;
        }
        for(int i = 0; i < lhs.Length; ++i)
        {
            if(lhs[i] != rhs[i])
            {
                return false;
            }
        }
        return true;
    }
}
