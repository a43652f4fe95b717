/*
 * Sorts two sequences into three groups using a caller-supplied match predicate. Every first item
 * starts as a candidate to add. Each second item claims the earliest remaining candidate it
 * matches, which removes that candidate. A second item with no match is marked for deletion.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Helpers {
  public static class CollectionHelper {
    public static MergeCollectionsInfo<TFirst, TSecond> MergeCollections<TFirst, TSecond>(IEnumerable<TFirst> firstArray, IEnumerable<TSecond> secondArray, Func<TFirst, TSecond, bool> equalityComparer) where TFirst : class {
      // ToAdd starts as a new list holding the first sequence, so the removals below leave the
      // caller's sequence untouched.
      MergeCollectionsInfo<TFirst, TSecond> result = new MergeCollectionsInfo<TFirst, TSecond>() {
        ToDelete = new List<TSecond>(),
        ToAdd = new List<TFirst>(firstArray),
        Equalled = new Dictionary<TSecond, TFirst>(),
      };

      foreach (TSecond cloned in secondArray) {
        bool isEqual = false;
        TFirst equalled = null;

        foreach (TFirst arrayItem in result.ToAdd) {
          if (equalityComparer(arrayItem, cloned)) {
            isEqual = true;
            equalled = arrayItem;
            // Dictionary.Add throws if an equal second item has already been matched.
            result.Equalled.Add(cloned, arrayItem);
            break;
          }
        }

        if (!isEqual) {
          result.ToDelete.Add(cloned);
        }
        else {
          // Removing the match pairs each first item with at most one second item; for example,
          // first [a, a] and second [a] leave one a in ToAdd.
          result.ToAdd.Remove(equalled);
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Result of MergeCollections: first items with no match, second items with no match, and each
  /// matched second item with its first item.
  /// </summary>
  public class MergeCollectionsInfo<TFirst, TSecond> {
    public List<TFirst> ToAdd { get; set; }
    public List<TSecond> ToDelete { get; set; }
    public Dictionary<TSecond, TFirst> Equalled { get; set; }
  }
}
