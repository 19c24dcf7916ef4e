/*
 * Collects .csproj and .vcxproj files by walking a folder tree recursively, skipping folders named
 * bin or obj and any path ending in RECYCLER\. The public overloads either find folders whose
 * names are in a given list and gather every project beneath them, or gather every project under a
 * root, optionally of caller-given types. Only one file is kept per name without its extension.
 * Results accumulate in m_internalProjectList across calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;


namespace Elneto.Utilities
{

  public class ScanUtility
  {

    /// <summary>
    /// When true, the next call to either ref overload starts a new result list and clears this
    /// flag, so all its recursion adds into that one list.
    /// </summary>
    public bool m_isFirstRecursiveCall;

    public System.Collections.ArrayList m_internalProjectList
      = new System.Collections.ArrayList();

    /// <summary>
    /// Extension-less names already added by the first two overloads; the ref overloads deduplicate
    /// against the caller's list instead.
    /// </summary>
    public System.Collections.ArrayList m_internalProjectListName
      = new System.Collections.ArrayList();

    /// <summary>
    /// One flag per entry of the searched name list, set once that folder has been scanned.
    /// </summary>
    private bool[] m_bIsChecked;
    private bool m_bDone;
    private bool m_bGUI_Console_Toggle_IsGUI = true;

    public ScanUtility()
    {
      clear();
      m_bDone = false;
    }

    public void setGUIApp()
    {
      m_bGUI_Console_Toggle_IsGUI = true;
    }

    public void clear()
    {
      m_internalProjectList.Clear();
      m_internalProjectListName.Clear();
    }

    /// <summary>
    /// Must run before repeating a search with the same name list: otherwise the stored flags are
    /// all true and the search returns at once without scanning.
    /// </summary>
    public void setNotDone()
    {
      m_bDone = false;
      if (m_bIsChecked != null)
      {
        for (int i = 0; i < m_bIsChecked.Length; ++i)
        {
          m_bIsChecked[i] = false;
        }
      }
    }

    // ***************************************
    // findAllProjectsInFolder
    // ***************************************

    /// <summary>
    /// prevent from iterating over each item in the list for every level in the dicrectory structure
    /// </summary>
    
    public System.Collections.ArrayList findAllProjectsInFolder(string dicPath, System.Collections.ArrayList projectList)
    {
      // Paths built below end in a backslash, so a subfolder named RECYCLER is never entered; the
      // caller's root needs the trailing backslash for this test to apply.
      if (dicPath.EndsWith(@"RECYCLER\"))
      {
        return m_internalProjectList;
      }

      if (projectList == null)
      {
        return findAllProjectsInFolder(dicPath);
      }

      // Sized to the project list being searched for; a list of another length gets new flags.
      if (m_bIsChecked == null || m_bIsChecked.Length != projectList.Count)
      {
        // Only the length is compared, so a different list with the same count reuses the old
        // flags.
        m_bIsChecked = new bool[projectList.Count];
        for (int i = 0; i < m_bIsChecked.Length; ++i)
        {
          m_bIsChecked[i] = false;
        }
      }

      // Every call recomputes whether all names were found; once they are, each further call,
      // including sibling folders still pending higher up, returns without reading the disk.
      m_bDone = true;
      foreach (bool done in m_bIsChecked)
      {
        m_bDone &= done;
      }
      if (m_bDone)
      {
        return m_internalProjectList;
      }

      DirectoryInfo dicInfo = new DirectoryInfo(dicPath);
      DirectoryInfo[] subDics;
      FileInfo[] fileInfo;
      try { subDics = dicInfo.GetDirectories(); fileInfo = dicInfo.GetFiles(); }
      // A folder the user may not read is skipped.
      catch (UnauthorizedAccessException) { return m_internalProjectList; }

      // In console mode each folder is printed and the scan pauses for an input line before going
      // on.
      if (!m_bGUI_Console_Toggle_IsGUI)
      {
        System.Console.WriteLine("Checking folder {0} in selected call", dicInfo.FullName);
        System.Console.ReadLine();
      }
      // A name listed twice maps to its first index through IndexOf, so the second entry's flag is
      // never set and the search never ends early.
      if (projectList.Contains(dicInfo.Name))
      {
        int idx = projectList.IndexOf(dicInfo.Name);

        for (int i = 0; i < fileInfo.Length; i++)
        {
          if (fileInfo[i].Extension == ".csproj" || fileInfo[i].Extension == ".vcxproj")
          {
            // Replace drops the extension text wherever it occurs, so App.csproj becomes App, and
            // a later App.vcxproj in any folder is skipped as a duplicate.
            if (!m_internalProjectListName.Contains(fileInfo[i].Name.Replace(fileInfo[i].Extension, "")))
            {
              m_internalProjectList.Add(fileInfo[i]);
              m_internalProjectListName.Add(fileInfo[i].Name.Replace(fileInfo[i].Extension, ""));
              if (!m_bGUI_Console_Toggle_IsGUI) { System.Console.WriteLine("Added"); }
            }
          }
        }
        for (int i = 0; i < subDics.Length; i++)
        {
          if (subDics[i].Name != "bin" && subDics[i].Name != "obj")
          {
            string newPath = dicPath + @"\" + subDics[i].Name + @"\";
            if (!m_bGUI_Console_Toggle_IsGUI)
            {
              System.Console.WriteLine(newPath);
            }
            findAllProjectsInFolder(newPath);
          }
          // The flag is set while handling the last subfolder, so a matching folder with no
          // subfolders leaves its flag false and the search goes on.
          if (i == (subDics.Length - 1))
          {
            m_bIsChecked[idx] = true;
          }
        }
      }
      else if(!m_bDone)
      {
        for (int i = 0; i < subDics.Length; i++)
        {
          if (subDics[i].Name != "bin" && subDics[i].Name != "obj")
          {
            string newPath = dicPath + @"\" + subDics[i].Name + @"\";
            findAllProjectsInFolder(newPath, projectList);
          }
        }
      }
      return m_internalProjectList;
    }

    /// <summary>
    /// Gathers every project under dicPath, ignoring the name list; it is used below a matched
    /// folder and when no name list is given.
    /// </summary>
    private System.Collections.ArrayList findAllProjectsInFolder(string dicPath)
    {
      if (dicPath.EndsWith(@"RECYCLER\"))
      {
        return m_internalProjectList;
      }

      DirectoryInfo dicInfo = new DirectoryInfo(dicPath);
      DirectoryInfo[] subDics;
      FileInfo[] fileInfo;
      try { subDics = dicInfo.GetDirectories(); fileInfo = dicInfo.GetFiles(); }
      // A folder the user may not read is skipped.
      catch (UnauthorizedAccessException) { return m_internalProjectList; }

      for (int i = 0; i < fileInfo.Length; i++)
      {
        if (fileInfo[i].Extension == ".csproj" || fileInfo[i].Extension == ".vcxproj")
        {
          if (!m_internalProjectListName.Contains(fileInfo[i].Name.Replace(fileInfo[i].Extension, "")))
          {
            m_internalProjectList.Add(fileInfo[i]);
            m_internalProjectListName.Add(fileInfo[i].Name.Replace(fileInfo[i].Extension, ""));
          }
        }
      }
      for (int i = 0; i < subDics.Length; i++)
      {
        if (subDics[i].Name != "bin" && subDics[i].Name != "obj")
        {
          string newPath = dicPath + @"\" + subDics[i].Name + @"\";
          findAllProjectsInFolder(newPath);
        }
      }
      return m_internalProjectList;
    }





    /// <summary>
    ///  filter out dupliates among several directories
    /// </summary>

    public System.Collections.ArrayList findAllProjectsInFolder(string dicPath, ref System.Collections.ArrayList internalProjectListName)
    {

      if (m_isFirstRecursiveCall)
      {
        m_internalProjectList = new System.Collections.ArrayList();
        m_isFirstRecursiveCall = false;
      }

      if (dicPath.EndsWith(@"RECYCLER\"))
      {
        return m_internalProjectList;
      }


      // Only UnauthorizedAccessException is caught below; a root that does not exist makes
      // GetDirectories throw out of the whole call.
      DirectoryInfo dicInfo = new DirectoryInfo(dicPath);
      DirectoryInfo[] subDics;
      FileInfo[] fileInfo;
      try { subDics = dicInfo.GetDirectories(); fileInfo = dicInfo.GetFiles(); }
      // A folder the user may not read is skipped.
      catch (UnauthorizedAccessException) { return m_internalProjectList; }

      for (int i = 0; i < fileInfo.Length; i++)
      {
        if (fileInfo[i].Extension == ".csproj" || fileInfo[i].Extension == ".vcxproj" )
        {
          // The caller's name list is shared by every recursive call, so passing the same list to
          // scans of several roots keeps one file per name across all of them.
          if (!internalProjectListName.Contains(fileInfo[i].Name.Replace(fileInfo[i].Extension, "")))
          {
            m_internalProjectList.Add( fileInfo[i] );
            internalProjectListName.Add( fileInfo[i].Name.Replace( fileInfo[i].Extension, "" ) );
          }
        }
      }
      for (int i = 0; i < subDics.Length; i++)
      {
        if (subDics[i].Name != "bin" && subDics[i].Name != "obj")
        {
          string newPath = dicPath + @"\" + subDics[i].Name + @"\";
          findAllProjectsInFolder(newPath, ref internalProjectListName);
        }
      }

      return m_internalProjectList;
    }


    /// <summary>
    /// Same walk as the previous overload, but a file counts as a project when its extension
    /// matches one of projectTypes.
    /// </summary>
    public System.Collections.ArrayList findAllProjectsInFolder(string dicPath, ref System.Collections.ArrayList internalProjectListName, System.Collections.ArrayList projectTypes)
    {

      if (m_isFirstRecursiveCall)
      {
        m_internalProjectList = new System.Collections.ArrayList();
        m_isFirstRecursiveCall = false;
      }

      if (dicPath.EndsWith(@"RECYCLER\"))
      {
        return m_internalProjectList;
      }


      DirectoryInfo dicInfo = new DirectoryInfo(dicPath);
      DirectoryInfo[] subDics;
      FileInfo[] fileInfo;
      try { subDics = dicInfo.GetDirectories(); fileInfo = dicInfo.GetFiles(); }
      // A folder the user may not read is skipped.
      catch (UnauthorizedAccessException) { return m_internalProjectList; }

      for (int i = 0; i < fileInfo.Length; i++)
      {

        bool isIncludedProject = false;
        foreach (string prjType in projectTypes)
        {
          // Types are given without the dot, so csproj matches .csproj; the comparison is
          // case-sensitive, so .CSPROJ is not taken.
          if (fileInfo[i].Extension == "." + prjType )
          {
            isIncludedProject = true;
            break;
          }
        }
        
        if (isIncludedProject)
        {
          if (!internalProjectListName.Contains(fileInfo[i].Name.Replace(fileInfo[i].Extension, "")))
          {
            m_internalProjectList.Add(fileInfo[i]);
            internalProjectListName.Add(fileInfo[i].Name.Replace(fileInfo[i].Extension, ""));
          }
        }
      }
      for (int i = 0; i < subDics.Length; i++)
      {
        if (subDics[i].Name != "bin" && subDics[i].Name != "obj")
        {
          string newPath = dicPath + @"\" + subDics[i].Name + @"\";
          findAllProjectsInFolder(newPath, ref internalProjectListName, projectTypes);
        }
      }

      return m_internalProjectList;
    }


  
  }
}
