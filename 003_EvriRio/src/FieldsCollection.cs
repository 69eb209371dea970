/*
 * Keeps field definitions in insertion order and also in a case-insensitive name index, updating
 * that index when items are removed or the collection is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvriRio
{
  public class FieldsCollection : CollectionBase
  {
    /// <summary>
    /// By Name
    /// </summary>
    private Hashtable byName = new Hashtable();

    //--------
    //--- Indexers
    //--------
    public void Add(Field item)
    {
      // Regular adding
      List.Add(item);

      // Add to the name index
      byName[item.Name.ToUpper()] = item;
    }

    /// <summary>
    /// Adding a name twice keeps both fields in the list, but the name index points at the newer
    /// one.
    /// </summary>
    public void Add(
      string name,
      string caption,
      FieldType type,
      int len,
      int decimals = 0)
    {
      Add(new Field(name, caption, type, len, decimals));
    }

    protected override void OnClearComplete()
    {
      byName.Clear();
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      string key = ((Field)value).Name.ToUpper();
      // Acts only when the removed field was the indexed one; the rescan then points the key at
      // the last remaining field with that name, matching Add's latest-wins rule.
      if (byName[key] == value)
      {
        byName.Remove(key);
        foreach (Field field in List)
        {
          if (field.Name.ToUpper() == key) { byName[key] = field; }
        }
      }
    }

    //-------- Indexer by integer
    public Field this[int index]
    {
      get
      {
        return (Field)List[index];
      }
    }

    //-------- Indexer by name
    public Field this[string name]
    {
      get
      {
        // An unknown name returns null rather than throwing.
        name = name.ToUpper();
        if (byName.ContainsKey(name))
        { return (Field)byName[name]; }
        else { return null; }
      }
    }


    /// <summary>
    /// Exists()
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool FieldExists(string name)
    {
      // Scans the list instead of the index, comparing lower-cased names.
      foreach (Field field in this)
      {
        if (field.Name.ToLower() == name.ToLower())
        { return true; }
      }
      return false;
    }
  }

}
