// Stand-in for the ADI client library (namespace Quabetro.INSITE.ClassAdi) and the drilling-data
// server behind it, which cannot be had here. It holds only the members that Elneto.Utilities calls.
//
// The server string is the path of an XML file that holds the server's data:
//
//   <AdiServer>
//     <UnitType id="1" name="Length">
//       <Option name="m" factor="1" offset="0" decimals="2" />     base = value * factor + offset
//     </UnitType>
//     <Well id="W1">
//       <Run number="0">                                             0 is "Well Based", n is n.ToString("0000")
//         <Record name="Run Info" description="">
//           <Bag name="Start Depth">1000</Bag>                       bag data, read by name
//           <Row><Value name="Well ID">W1</Value></Row>              rows of named variables
//           <Private label="L">base64 bytes</Private>                private data sections
//         </Record>
//       </Run>
//     </Well>
//   </AdiServer>
//
// Private data writes and deletes are saved back to the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Quabetro.INSITE.ClassAdi
{
    public class AdiRecord
    {
        [Flags]
        public enum OpenMode { READ = 1, WRITE = 2, READPRIV = 4, WRITEPRIV = 8 }
    }

    public class AdiVariable
    {
        public enum VariableType { USERWELLID, METERS }
    }

    /// <summary>A key whose unset (null) parts match every value.</summary>
    public class AdiBasePrimaryKey : IDisposable
    {
        public AdiBasePrimaryKey() { }
        public AdiBasePrimaryKey(string well, string run, string recordName, string description)
        {
            Well = well;
            Run = run;
            RecordName = recordName;
            Description = description;
        }
        public AdiBasePrimaryKey(AdiBasePrimaryKey key) : this(key.Well, key.Run, key.RecordName, key.Description) { }

        public string Well { get; set; }
        public string Run { get; set; }
        public string RecordName { get; set; }
        public string Description { get; set; }
        public bool IsWellSet { get { return Well != null; } }
        public bool IsRunSet { get { return Run != null; } }
        public bool IsRecordNameSet { get { return RecordName != null; } }
        public bool IsDescriptionSet { get { return Description != null; } }
        public void Dispose() { }
    }

    public class AdiUnitInfo
    {
        internal double Factor = 1, Offset;
        internal int DecimalPlaces;

        public AdiUnitInfo(string unitTypeName) { UnitTypeName = unitTypeName; }
        public string UnitTypeName { get; private set; }
        public double ToBase(double value) { return value * Factor + Offset; }
        public double FromBase(double value) { return (value - Offset) / Factor; }
        /// <summary>The option's decimal places, at most maxPlaces.</summary>
        public int CalcCurrentDecPlaces(int maxPlaces) { return Math.Min(DecimalPlaces, maxPlaces); }
    }

    public class AdiDB : IDisposable
    {
        private const string WellBased = "Well Based";
        private XmlDocument _doc;

        public AdiDB() { }
        public AdiDB(int id, bool flag) { }

        public string Server { get; private set; }
        public string Well { get; set; }
        public string Run { get; set; }
        public bool RealTime { get; set; }

        public bool Initialize(string server) { return Initialize(server, false); }
        public bool Initialize(string server, bool flag)
        {
            Server = server;
            _doc = null;
            if (File.Exists(server))
            {
                _doc = new XmlDocument();
                _doc.Load(server);
            }
            return _doc != null;
        }

        public bool IsConnected() { return _doc != null; }
        public void Shutdown() { _doc = null; }
        public void Dispose() { Shutdown(); }

        public string ConvertToRunAlias(int run) { return run == 0 ? WellBased : run.ToString("0000"); }
        public int ConvertToRunNumber(string run) { return run == WellBased ? 0 : int.Parse(run); }

        public List<string> QueryWellList(AdiBasePrimaryKey key) { return Query(key, 0, true); }
        public List<string> QueryRunList(AdiBasePrimaryKey key, bool includeWellBased) { return Query(key, 1, includeWellBased); }
        public List<string> QueryRunList(string well, bool includeWellBased) { return QueryRunList(new AdiBasePrimaryKey(well, null, null, null), includeWellBased); }
        public List<string> QueryRecordList(AdiBasePrimaryKey key) { return Query(key, 2, true); }
        public List<string> QueryRecordList(string well, string run, string description) { return QueryRecordList(new AdiBasePrimaryKey(well, run, null, description)); }
        public List<string> QueryRecDesc(AdiBasePrimaryKey key) { return Query(key, 3, true); }
        public List<string> QueryRecDesc(string well, string run, string record) { return QueryRecDesc(new AdiBasePrimaryKey(well, run, record, null)); }

        public List<AdiBasePrimaryKey> QueryPKMatches(AdiBasePrimaryKey key)
        {
            if (_doc == null) return null;
            return Match(key, true).Where(k => k[2] != null).Select(k => new AdiBasePrimaryKey(k[0], k[1], k[2], k[3])).ToList();
        }

        public string QueryUnitTypeName(int type)
        {
            XmlElement unitType = Elements(_doc == null ? null : _doc.DocumentElement, "UnitType").FirstOrDefault(u => u.GetAttribute("id") == type.ToString());
            return unitType == null ? "" : unitType.GetAttribute("name");
        }

        public List<string> QueryUnitOptionsByType(int type, bool flag)
        {
            return Options(QueryUnitTypeName(type)).Select(o => o.GetAttribute("name")).ToList();
        }

        public string QueryUnitOptionName(int type, int index, bool flag)
        {
            List<string> options = QueryUnitOptionsByType(type, flag);
            return index >= 0 && index < options.Count ? options[index] : "";
        }

        public bool QueryUnitInfo(AdiUnitInfo unitInfo, string option)
        {
            XmlElement found = Options(unitInfo.UnitTypeName).FirstOrDefault(o => o.GetAttribute("name") == option);
            if (found == null) return false;
            unitInfo.Factor = double.Parse(found.GetAttribute("factor"), CultureInfo.InvariantCulture);
            unitInfo.Offset = double.Parse(found.GetAttribute("offset"), CultureInfo.InvariantCulture);
            unitInfo.DecimalPlaces = int.Parse(found.GetAttribute("decimals"), CultureInfo.InvariantCulture);
            return true;
        }

        private IEnumerable<XmlElement> Options(string unitTypeName)
        {
            XmlElement unitType = Elements(_doc == null ? null : _doc.DocumentElement, "UnitType").FirstOrDefault(u => u.GetAttribute("name") == unitTypeName);
            return Elements(unitType, "Option");
        }

        /// <summary>Distinct values of one key part (0 well, 1 run, 2 record, 3 description) among the keys that match.</summary>
        private List<string> Query(AdiBasePrimaryKey key, int part, bool includeWellBased)
        {
            if (_doc == null) return null;
            return Match(key, includeWellBased).Select(k => k[part]).Where(v => v != null).Distinct().ToList();
        }

        /// <summary>
        /// Every well, run, record and description that matches the key; a run without records gives
        /// one key with no record, so that wells and runs are listed even when they hold no record.
        /// </summary>
        private IEnumerable<string[]> Match(AdiBasePrimaryKey key, bool includeWellBased)
        {
            foreach (XmlElement well in Elements(_doc.DocumentElement, "Well"))
            {
                string wellId = well.GetAttribute("id");
                if (key.IsWellSet && key.Well != wellId) continue;
                foreach (XmlElement run in Elements(well, "Run"))
                {
                    string alias = ConvertToRunAlias(int.Parse(run.GetAttribute("number")));
                    if ((key.IsRunSet && key.Run != alias) || (!includeWellBased && alias == WellBased)) continue;
                    List<XmlElement> records = Elements(run, "Record").ToList();
                    if (records.Count == 0 && !key.IsRecordNameSet && !key.IsDescriptionSet)
                        yield return new string[] { wellId, alias, null, null };
                    foreach (XmlElement record in records)
                    {
                        string name = record.GetAttribute("name"), description = record.GetAttribute("description");
                        if ((!key.IsRecordNameSet || key.RecordName == name) && (!key.IsDescriptionSet || key.Description == description))
                            yield return new string[] { wellId, alias, name, description };
                    }
                }
            }
        }

        /// <summary>The record's element, made with its well and run when create is true and it is missing.</summary>
        internal XmlElement FindRecord(string well, string run, string record, string description, bool create)
        {
            if (_doc == null || well == null || run == null) return null;
            XmlElement wellElement = Child(_doc.DocumentElement, "Well", create, "id", well);
            XmlElement runElement = Child(wellElement, "Run", create, "number", ConvertToRunNumber(run).ToString());
            return Child(runElement, "Record", create, "name", record, "description", description ?? "");
        }

        internal void Save() { _doc.Save(Server); }

        private static XmlElement Child(XmlElement parent, string name, bool create, params string[] attributes)
        {
            if (parent == null) return null;
            foreach (XmlElement child in Elements(parent, name))
            {
                bool same = true;
                for (int i = 0; i < attributes.Length; i += 2) same &= child.GetAttribute(attributes[i]) == attributes[i + 1];
                if (same) return child;
            }
            if (!create) return null;
            XmlElement made = parent.OwnerDocument.CreateElement(name);
            for (int i = 0; i < attributes.Length; i += 2) made.SetAttribute(attributes[i], attributes[i + 1]);
            return (XmlElement)parent.AppendChild(made);
        }

        internal static IEnumerable<XmlElement> Elements(XmlElement parent, string name)
        {
            return parent == null ? Enumerable.Empty<XmlElement>() : parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name);
        }
    }

    /// <summary>
    /// One record of the server. Its well and run come from the AdiDB unless set on the data set.
    /// Opening a missing record fails for READ and creates it for WRITE and WRITEPRIV.
    /// </summary>
    public class AdiDataSet : IDisposable
    {
        private readonly AdiDB _db;
        private readonly AdiRecord.OpenMode _mode;
        private readonly List<string> _variables = new List<string>();
        private string _well, _run;
        private int _row;

        public AdiDataSet(AdiDB db, AdiBasePrimaryKey key, AdiRecord.OpenMode mode, bool flag1, bool flag2, bool flag3)
            : this(db, key.RecordName, key.Description, mode)
        {
            _well = key.Well;
            _run = key.Run;
        }
        public AdiDataSet(AdiDB db, string recordName, string description, AdiRecord.OpenMode mode) : this(db, recordName, description, mode, false) { }
        public AdiDataSet(AdiDB db, string recordName, string description, AdiRecord.OpenMode mode, bool flag)
        {
            _db = db;
            RecordName = recordName;
            Description = description;
            _mode = mode;
        }

        public string Well { get { return _well ?? _db.Well; } set { _well = value; } }
        public string Run { get { return _run ?? _db.Run; } set { _run = value; } }
        public string RecordName { get; private set; }
        public string Description { get; private set; }
        public bool BagDataMode { get; set; }
        public bool RealTimeMode { get; set; }
        internal XmlElement Record { get; private set; }
        internal AdiDB DB { get { return _db; } }

        public bool Open()
        {
            bool create = (_mode & (AdiRecord.OpenMode.WRITE | AdiRecord.OpenMode.WRITEPRIV)) != 0;
            Record = _db.FindRecord(Well, Run, RecordName, Description, create);
            _row = -1;
            return Record != null;
        }
        public bool Open(int timeoutMilliseconds) { return Open(); }
        public bool ReOpen() { return Open(); }
        public void Close() { Record = null; }
        public void Dispose() { Close(); }

        public void AddVariables(string[] names) { _variables.AddRange(names); }
        public void SeekToBeginning() { _row = -1; }

        public bool Read()
        {
            if (Record == null || _row + 1 >= AdiDB.Elements(Record, "Row").Count()) return false;
            _row++;
            return true;
        }

        public bool GetValue(int variable, int index, ref string value)
        {
            XmlElement found = Value(variable, index);
            if (found != null) value = found.InnerText;
            return found != null;
        }

        public bool GetValue(int variable, int index, ref int value)
        {
            XmlElement found = Value(variable, index);
            return found != null && int.TryParse(found.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Reads a named bag value: a number for METERS, text otherwise.</summary>
        public bool ReadBagData(ref object value, string name, AdiVariable.VariableType type, string unit)
        {
            XmlElement bag = AdiDB.Elements(Record, "Bag").FirstOrDefault(b => b.GetAttribute("name") == name);
            if (bag == null) return false;
            if (type == AdiVariable.VariableType.METERS) value = double.Parse(bag.InnerText, CultureInfo.InvariantCulture);
            else value = bag.InnerText;
            return true;
        }

        /// <summary>The index-th value of the variable in the current row.</summary>
        private XmlElement Value(int variable, int index)
        {
            if (Record == null || _row < 0 || variable < 0 || variable >= _variables.Count) return null;
            XmlElement row = AdiDB.Elements(Record, "Row").ElementAt(_row);
            return AdiDB.Elements(row, "Value").Where(v => v.GetAttribute("name") == _variables[variable]).ElementAtOrDefault(index);
        }
    }

    /// <summary>The private data sections of an open data set's record.</summary>
    public class AdiPrivateData : IDisposable
    {
        private readonly AdiDataSet _dataSet;

        public AdiPrivateData(AdiDataSet dataSet) { _dataSet = dataSet; }

        public bool Open(string description) { return _dataSet.Record != null && _dataSet.Description == description; }

        public List<string> EnumSections()
        {
            return _dataSet.Record == null ? null : Sections().Select(s => s.GetAttribute("label")).ToList();
        }

        /// <summary>Stores length bytes of data at offset in the section, made when missing.</summary>
        public bool Write(string label, byte[] data, uint length, int offset, bool flag)
        {
            if (_dataSet.Record == null) return false;
            XmlElement section = Section(label);
            if (section == null)
            {
                section = _dataSet.Record.OwnerDocument.CreateElement("Private");
                section.SetAttribute("label", label);
                _dataSet.Record.AppendChild(section);
            }
            byte[] kept = Convert.FromBase64String(section.InnerText).Take(offset).ToArray();
            section.InnerText = Convert.ToBase64String(kept.Concat(data.Take((int)length)).ToArray());
            _dataSet.DB.Save();
            return true;
        }

        /// <summary>
        /// Gives the section's size in size and, with no buffer or a length of 0, in read too; else
        /// copies up to length bytes from offset into the buffer and gives their count in read.
        /// </summary>
        public bool Read(string label, ref byte[] buffer, uint length, int offset, ref uint size, ref uint read)
        {
            XmlElement section = Section(label);
            size = read = 0;
            if (section == null) return false;
            byte[] data = Convert.FromBase64String(section.InnerText);
            size = (uint)data.Length;
            if (buffer == null || length == 0)
            {
                read = size;
                return true;
            }
            read = (uint)Math.Max(0, Math.Min(Math.Min(length, buffer.Length), data.Length - offset));
            Array.Copy(data, offset, buffer, 0, read);
            return true;
        }

        public bool DeleteSection(string label)
        {
            XmlElement section = Section(label);
            if (section == null) return false;
            _dataSet.Record.RemoveChild(section);
            _dataSet.DB.Save();
            return true;
        }

        public void Close() { }
        public void Dispose() { }

        private IEnumerable<XmlElement> Sections() { return AdiDB.Elements(_dataSet.Record, "Private"); }
        private XmlElement Section(string label) { return Sections().FirstOrDefault(s => s.GetAttribute("label") == label); }
    }
}
