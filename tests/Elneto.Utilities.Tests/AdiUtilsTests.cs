/*
 * Exercises AdiUtils and CUnitConversion against a small drilling-data server kept as an XML file,
 * which the constructor writes from Data and loads into _db. xUnit builds a new instance for each
 * test and calls Dispose after it, so every test starts from the unchanged Data. Writes or
 * deletions made by one test never reach another. Helpers that take a server get the file's path;
 * the query, sidetrack and conversion helpers get the connected _db.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elneto.Utilities;
using Quabetro.INSITE.ClassAdi;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class AdiUtilsTests : IDisposable
    {
        // Parent well P (runs 1-3) and well C, sidetracked from P at 1500 m; C's descriptor record lists
        // well, run and description triples. ROOT, ST3 and ST4 make a chain of sidetracks.
        private const string Data = @"<AdiServer>
      <UnitType id='2' name='Temperature'>
        <Option name='degC' factor='1' offset='0' decimals='1' />
        <Option name='degF' factor='0.5555555555555556' offset='-17.77777777777778' decimals='1' />
      </UnitType>
      <Well id='P'>
        <Run number='0'><Record name='Well Info' description=''><Bag name='ST Well ID'></Bag><Bag name='ST Time'>0</Bag><Bag name='ST Depth'>0</Bag></Record></Run>
        <Run number='1'><Record name='Run Info' description=''><Bag name='Start Depth'>0</Bag><Bag name='End Depth'>1000</Bag></Record></Run>
        <Run number='2'><Record name='Run Info' description=''><Bag name='Start Depth'>1000</Bag><Bag name='End Depth'>2000</Bag></Record>
          <Record name='Survey Old' description='X' /></Run>
        <Run number='3'><Record name='Run Info' description=''><Bag name='Start Depth'>2000</Bag><Bag name='End Depth'>3000</Bag></Record></Run>
      </Well>
      <Well id='C'>
        <Run number='0'>
          <Record name='Well Info' description=''><Bag name='ST Well ID'>P</Bag><Bag name='ST Time'>100</Bag><Bag name='ST Depth'>1500</Bag></Record>
          <Record name='Descriptor' description='D'>
            <Row><Value name='Well ID'>C</Value><Value name='Run Number'>4</Value><Value name='Description'>A</Value></Row>
            <Row><Value name='Well ID'>C</Value><Value name='Run Number'>5</Value><Value name='Description'>B</Value></Row>
            <Row><Value name='Well ID'>P</Value><Value name='Run Number'>2</Value><Value name='Description'>X</Value></Row>
          </Record>
        </Run>
        <Run number='4'><Record name='Run Info' description=''><Bag name='Start Depth'>1500</Bag><Bag name='End Depth'>2500</Bag></Record>
          <Record name='Survey' description='A' /><Record name='Tie In' description='A' /></Run>
        <Run number='5'><Record name='Run Info' description=''><Bag name='Start Depth'>2500</Bag><Bag name='End Depth'>2900</Bag></Record>
          <Record name='Survey' description='B'>
            <Private label='Old A'>AQ==</Private><Private label='Other'>Ag==</Private><Private label='Old B'>Aw==</Private>
            <Private label='XML_ParameterReport 1'>BA==</Private><Private label='XML Parameter Report 2'>BQ==</Private><Private label='XML Other'>Bg==</Private>
          </Record></Run>
      </Well>
      <Well id='ROOT'>
        <Run number='1'><Record name='Run Info' description=''><Bag name='Start Depth'>0</Bag><Bag name='End Depth'>2500</Bag></Record></Run>
      </Well>
      <Well id='ST3'>
        <Run number='0'><Record name='Well Info' description=''><Bag name='ST Well ID'>ROOT</Bag><Bag name='ST Time'>1</Bag><Bag name='ST Depth'>3000</Bag></Record></Run>
        <Run number='8'><Record name='Run Info' description=''><Bag name='Start Depth'>3000</Bag><Bag name='End Depth'>4000</Bag></Record></Run>
        <Run number='9'><Record name='Run Info' description=''><Bag name='Start Depth'>4000</Bag><Bag name='End Depth'>5000</Bag></Record></Run>
      </Well>
      <Well id='ST4'>
        <Run number='0'><Record name='Well Info' description=''><Bag name='ST Well ID'>ST3</Bag><Bag name='ST Time'>2</Bag><Bag name='ST Depth'>3500</Bag></Record></Run>
        <Run number='10' /><Run number='11' />
      </Well>
    </AdiServer>";

        /// <summary>
        /// A new GUID for each instance gives each test its own file, so no test can read or delete
        /// another's data.
        /// </summary>
        private readonly string _server = Path.Combine(Path.GetTempPath(), "adi-" + Guid.NewGuid() + ".xml");
        private readonly AdiDB _db = new AdiDB();

        public AdiUtilsTests()
        {
            // The file must be written first, because Initialize loads the server only when the
            // path already exists and otherwise leaves _db unconnected.
            File.WriteAllText(_server, Data);
            _db.Initialize(_server);
        }

        public void Dispose()
        {
            _db.Dispose();
            File.Delete(_server);
        }

        /// <summary>
        /// Lists the private sections of well C, run 5, record Survey, description B. This lookup
        /// takes the run as its alias "0005", while the delete helpers take the number 5.
        /// </summary>
        private List<string> Labels() { return AdiUtils.PopulatePrivateLabels(_server, "C", "0005", "Survey", "B"); }

        [Fact]
        public void WrittenPrivateDataIsListedAndReadBack()
        {
            byte[] bytes = { 1, 2, 3, 250 };
            // The run goes in as the number 4 and is read back as "0004". Tie In under C run 4 has
            // no sections at first, so exactly one label is expected afterwards.
            Assert.True(AdiUtils.WritePrivateDataUsingStream(new MemoryStream(bytes), _server, "C", 4, "Tie In", "A", "Saved"));

            Assert.Equal(new[] { "Saved" }, AdiUtils.PopulatePrivateLabels(_server, "C", "0004", "Tie In", "A"));
            Assert.Equal(bytes, AdiUtils.ReadPrivateData(_server, "C", "0004", "Tie In", "A", "Saved"));
            // A label that is not in the record is expected to give null, not an empty array.
            Assert.Null(AdiUtils.ReadPrivateData(_server, "C", "0004", "Tie In", "A", "Missing"));
        }

        [Fact]
        public void DeletePreviousPrivateDataRemovesOnlySectionsContainingTheSubstring()
        {
            // Only the labels containing "Old" go, here Old A and Old B. The other four stay in
            // file order.
            Assert.True(AdiUtils.DeletePreviousPrivateData(_server, "C", 5, "Survey", "B", "Old"));
            Assert.Equal(new[] { "Other", "XML_ParameterReport 1", "XML Parameter Report 2", "XML Other" }, Labels());
        }

        [Fact]
        public void DeletePreviousXmlParameterDataRemovesBothReportPrefixes()
        {
            // Labels beginning "XML_ParameterReport" or "XML Parameter Report" go. XML Other
            // matches neither spelling and stays with the Old and Other sections.
            Assert.True(AdiUtils.DeletePreviousXmlParameterData(_server, "C", 5, "Survey", "B"));
            Assert.Equal(new[] { "Old A", "Other", "Old B", "XML Other" }, Labels());
        }

        [Fact]
        public void HelpersGiveTheirFailureValueForAMissingServer()
        {
            // The path has no file, so each helper must fail: the write and both deletes give
            // false, the label lookup gives an empty list and the read gives null. No call may
            // create the file.
            string missing = _server + ".missing";
            Assert.False(AdiUtils.WritePrivateDataUsingStream(new MemoryStream(new byte[] { 1 }), missing, "C", 4, "Tie In", "A", "L"));
            Assert.Empty(AdiUtils.PopulatePrivateLabels(missing, "C", "0005", "Survey", "B"));
            Assert.Null(AdiUtils.ReadPrivateData(missing, "C", "0005", "Survey", "B", "Other"));
            Assert.False(AdiUtils.DeletePreviousPrivateData(missing, "C", 5, "Survey", "B", "Old"));
            Assert.False(AdiUtils.DeletePreviousXmlParameterData(missing, "C", 5, "Survey", "B"));
            Assert.False(File.Exists(missing));
        }

        [Fact]
        public void DescriptorRowsListTheRecordsOfEachWellRunAndDescription()
        {
            // The rows name C run 4 A (Survey, Tie In), C run 5 B (Survey) and P run 2 X (Survey
            // Old). The expected list keeps first occurrences only, so the second Survey is
            // dropped.
            Assert.Equal(new[] { "Survey", "Tie In", "Survey Old" }, AdiUtils.ListOfDescriptorRecordsGiven(_db, "C", "Descriptor", "D", false));
            // Filed under the descriptor's well, P's row looks for description X in C, which has none.
            Assert.Equal(new[] { "Survey", "Tie In" }, AdiUtils.ListOfDescriptorRecordsGiven(_db, "C", "Descriptor", "D", true));
        }

        [Fact]
        public void QueryPrimKeysReordersEachKeyAndHandsItToTheDelegate()
        {
            var handed = new List<string[]>();
            // handed.Add is the delegate. The exact name Survey matches C's runs 4 and 5 but not
            // P's Survey Old, and the keys are expected to be handed over in the order they are
            // returned.
            List<string[]> keys = AdiUtils.QueryPrimKeys(_db, handed.Add, new[] { 3, 2, 1, 0 }, new List<string> { "Survey" });

            Assert.Equal(new[] { new[] { "Survey", "A", "0004", "C" }, new[] { "Survey", "B", "0005", "C" } }, keys);
            Assert.Equal(keys, handed);
        }

        [Fact]
        public void QueryPrimaryKeysAppliesExclusiveAndInclusiveFilters()
        {
            var order = new[] { AdiUtils.KeyType.Well, AdiUtils.KeyType.Run, AdiUtils.KeyType.Record, AdiUtils.KeyType.Description };
            var well = new AdiBasePrimaryKey("C", null, null, null);

            // Excluding Run Info leaves Survey and Tie In under run 4 and Survey under run 5.
            // Including only Survey drops Tie In. Neither result lists the Well Based records, and
            // each string ends with a separator.
            Assert.Equal(new[] { "C|0004|Survey|A|", "C|0004|Tie In|A|", "C|0005|Survey|B|" },
                AdiUtils.QueryPrimaryKeys(_db, well, order, new KeyFilters(true, new List<string> { "Run Info" }), null));
            Assert.Equal(new[] { "C|0004|Survey|A|", "C|0005|Survey|B|" },
                AdiUtils.QueryPrimaryKeys(_db, well, order, new KeyFilters(false, new List<string> { "Survey" }), null));
            // An order of three key types instead of four is expected to give null.
            Assert.Null(AdiUtils.QueryPrimaryKeys(_db, well, order.Take(3).ToArray(), null, null));
        }

        [Fact]
        public async Task SidetrackRunsStartWithTheParentRunsUpToTheKickoff()
        {
            // C comes from P, whose Well Info names no parent; ST4 comes from ST3 (run 8), which
            // comes from ROOT deeper than any ROOT run. Either walk ends where no kickoff run is found.
            foreach (var chain in new[] { new { Well = "C", Runs = "P 0001,P 0002,C 0004,C 0005" }, new { Well = "ST4", Runs = "ST3 0008,ST4 0010,ST4 0011" } })
            {
                string error = null;
                // The walk runs on the thread pool and races a 10 second delay. A chain that never
                // ends therefore fails the assertion instead of hanging the test run.
                var walk = Task.Run(() => AdiUtils.QueryAllSidetrackRuns(_db, chain.Well, ref error));
                Assert.Same(walk, await Task.WhenAny(walk, Task.Delay(10000)));
                // C leaves P at 1500 m, so P's runs 1 (0-1000) and 2 (1000-2000) are kept and run
                // 3, which starts at 2000, is dropped. ST3's run 8 (3000-4000) holds ST4's 3500 m
                // kickoff, and run 9 starts beyond it.
                Assert.Equal(chain.Runs, string.Join(",", (await walk).Select(r => r.Well + " " + r.Run)));
                // error starts null and is expected to come back as an empty string.
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void UnitConversionGoesThroughTheBaseUnitAndRoundsToTheUnitsDecimals()
        {
            var conversion = new CUnitConversion(_db);
            double result = 0;

            // Data's Temperature type has id 2. Converting 51 degF to base gives 51 × 0.5555… −
            // 17.7777… ≈ 10.5556. degC has factor 1 and offset 0, and its one decimal place rounds
            // this to 10.6.
            Assert.True(conversion.ConvertADIToADI(51, "degF", 2, ref result, "degC"));
            Assert.Equal(10.6, result);
            Assert.False(conversion.ConvertADIToADI(51, "degK", 2, ref result, "degC"));
            // An unknown option is expected to return false and to overwrite result with -999.25
            // instead of leaving the earlier 10.6.
            Assert.Equal(-999.25, result);
        }
    }
}
