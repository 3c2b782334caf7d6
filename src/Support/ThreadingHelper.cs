using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace SubHubWpf.Support
{
     #region ThreadingHelper class

     /// <summary>
     /// Splits a list into consecutive index ranges, one range per numbered thread.
     /// </summary>
     public class ThreadingHelper
     {
          /// <summary>
          /// There are ThreadCount threads that can operate on a list.  This function returns the first and last
          /// positions in the list that will be operated on by ThreadNumber (starting with 1).
          /// For example: The list is 9 items long, and there are 4 threads.  Therefore, each thread consumes 2 items,
          /// except the last thread, which consumes the remaining 3.  ThreadNumber 1 will start at 0 and end at 1, while
          /// thread 4 will start at 6 and end at 8.
          /// </summary>
          /// <param name="ListSize"></param>
          /// <param name="ThreadCount"></param>
          /// <param name="ThreadNumber"></param>
          /// <returns></returns>
          public static ThreadingWorkRange CalculateWorkRange(int ListSize, int ThreadCount, int ThreadNumber)
          {
               // ThreadNumber counts from 1, and values outside 1..ThreadCount throw. A
               // ThreadCount of zero also throws here, before the division below could run.
               if (ThreadNumber < 1 || ThreadNumber > ThreadCount)
               {
                    throw new ArgumentOutOfRangeException();
               }

               // Integer division rounds down, so any leftover items go to the last thread. When
               // ListSize is smaller than ThreadCount, each thread gets one item until none are
               // left, and the threads after that get an empty range, whose Start is past its End.
               int workRangeSize = ListSize / ThreadCount;

               if (workRangeSize < 1)
               {
                    workRangeSize = 1;
               }

               int endPrevious = -1;

               for (int i = 1; i <= ThreadCount; i++)
               {
                    int start = endPrevious + 1;
                    int end = endPrevious;

                    // If we haven't assigned all the items yet, do so
                    if (endPrevious < ListSize - 1)
                    {
                         start = endPrevious + 1;
                         end = start + workRangeSize - 1;

                         // If we're going past the end, cut back to the end
                         if (end > ListSize - 1)
                         {
                              end = ListSize - 1;
                         }

                         endPrevious = end;
                    }

                    // If this is the last thread to be assigned and we still haven't assigned all the items,
                    // assign the remainder to this thread.
                    if (i == ThreadCount && end < ListSize - 1)
                    {
                         end = ListSize - 1;
                    }

                    if (i == ThreadNumber)
                    {
                         return new ThreadingWorkRange(start, end);
                    }
               }

               throw new System.Exception("We shouldn't get here.");
          }
     }

     #endregion ThreadingHelper class


     #region ThreadingWorkRange class

     /// <summary>
     /// Start and End are both inclusive indexes into the list; a range with nothing to do has
     /// End one less than Start.
     /// </summary>
     public class ThreadingWorkRange
     {
          public int Start;
          public int End;

          public ThreadingWorkRange(int start, int end)
          {
               this.Start = start;
               this.End = end;
          }
     }

     #endregion ThreadingWorkRange class
}
