/*
 * Turns text pulled from an in-memory observer into a bindable list of line entries. Update reads
 * the observer's accumulated text, clears its log, splits the text into lines and appends one
 * CEHDomainEntry per non-empty line to Entries. Entries is an ObservableCollection, so it raises a
 * change notification for each added item. CEHDomainInfo records can be added, and removed by
 * domain name. Entry creation uses FindDomainInfo, which returns null, so each entry's m_Info
 * stays null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ndobridge;
using System;

namespace nDo.Data
{
  public class CEHDomainInfo
  {
    public String m_Domain = "";
    public bool m_IgnoreTimestamp;
  }

  public class CEHDomainEntry
  {
    public CEHDomainInfo m_Info;

    public String Text
    {
      get { return m_Text; }
    }
    public String m_Text;    
  }

  // InMemory Observer

  public class CEHInMemoryObserverParser
  {
    private List<CEHDomainInfo> m_DomainInfo;

    private ObservableCollection<CEHDomainEntry> m_DomainEntries;

    public ObservableCollection<CEHDomainEntry> Entries 
    {
      get { return m_DomainEntries; }
    }

    private CEHInMemoryObserver m_Observer;

    public CEHInMemoryObserverParser(CEHInMemoryObserver Observer)
    {
      m_Observer = Observer;
      m_DomainInfo = new List<CEHDomainInfo>();
      m_DomainEntries = new ObservableCollection<CEHDomainEntry>();
    }

    ~CEHInMemoryObserverParser()
    {
      m_DomainInfo = null;
      m_Observer = null;
    }

    public void AddDomain( CEHDomainInfo Info )
    {
      m_DomainInfo.Add(Info);
    }

    public void RemoveDomain(String Domain)
    {
      foreach (CEHDomainInfo info in m_DomainInfo)
      {
        if (info.m_Domain == Domain)
        {
          // Returns right after Remove because changing the list while the foreach continues would
          // make its enumerator throw; only the first record whose m_Domain matches is removed.
          m_DomainInfo.Remove(info);
          return;
        }
      }
    }

    public bool Update()
    {
      String content = m_Observer.GetText();
      // Cleared after reading so the next Update does not add the same lines again.
      m_Observer.ClearLog();

      bool isDirty = false;
      if (content.Length > 0)
      {
        // Every character of the platform newline is its own separator, so "a\r\nb" yields "a", ""
        // and "b", and the empty piece is skipped below.
        String[] splits = content.Split(System.Environment.NewLine.ToCharArray());
        if (splits.Length > 0)
        {
          foreach (String split in splits)
          {
            if (split.Length > 0)
            {
              CEHDomainEntry domainEntry = new CEHDomainEntry();
              
              domainEntry.m_Info = FindDomainInfo("");
              domainEntry.m_Text = split;
              m_DomainEntries.Add( domainEntry );

              // Set once any line is added, so the caller learns whether Entries changed.
              isDirty = true;
            }
          }
        }
      }
      return isDirty;
    }

    private CEHDomainInfo FindDomainInfo(String DomainName)
    {
      return null;
    }

    private void Parse()
    {
      
    }
  }
}
