/*
 * Walks a list of DriveItem values forward by index: Begin restarts at the first item, MoveNext
 * advances, and GetCurrent returns the item reached by the last successful move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrariZo
{	
	public abstract class BaseIterator
  {
    protected DriveItem m_Current;

    public abstract bool Begin();
    public abstract bool MoveNext();
    public abstract DriveItem GetCurrent();
  }

  public class DriveItemIterator : BaseIterator
  {
    protected IList<DriveItem> m_listItems;
    protected int m_nIndex;

    public DriveItemIterator(ref IList<DriveItem> listItems)
    {
      m_listItems  = listItems;
      m_nIndex = -1;
    }

    public override bool Begin()
    {
      m_nIndex = -1;
      return MoveNext();
    }

    public override bool MoveNext()
    {
      m_nIndex++;
      // Past the end the index keeps growing and m_Current still holds the last item. For an empty
      // list Begin returns false and GetCurrent stays null.
      if (m_nIndex >= m_listItems.Count) { return false; }
      m_Current = m_listItems [ m_nIndex ];

      return true;
    }

    public override DriveItem GetCurrent()
    {
      return m_Current;
    }
  }
}
