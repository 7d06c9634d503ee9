using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KSoTipinBD.Tests
{
    /// <summary>Jobs 3 to 10: the Midas.IAppServer calls.</summary>
    public class AppServerTests
    {
        [Fact]
        public void AppliedRowsComeBackFromGetRecordsWithParamsWrapped()
        {
            using (var standIn = new StandIn())
            {
                var server = standIn.Server;
                int errors, recs;
                object owner = null, parameters = DBNull.Value;
                var result = server.AS_ApplyUpdates("Records", new object[] { new object[] { 1, "a" }, new object[] { 2, "b" } }, 0, out errors, ref owner);
                Assert.Same(DBNull.Value, result);
                Assert.Equal(0, errors);

                var rows = (object[])server.AS_GetRecords("Records", -1, out recs, 0, null, ref parameters, ref owner);
                Assert.Equal(2, recs);
                Assert.Equal(new object[] { 2, "b" }, (object[])rows[1]);
                Assert.Equal(new object[] { "" }, (object[])owner);
                Assert.Equal("", parameters);

                parameters = 5;
                // A Count of 1 takes only the first row. Params of 5 comes back wrapped as { 5 }
                // in owner, and parameters is again "".
                rows = (object[])server.AS_GetRecords("Records", 1, out recs, 0, "", ref parameters, ref owner);
                Assert.Equal(1, recs);
                Assert.Equal(new object[] { 5 }, (object[])owner);
                Assert.Equal("", parameters);

                var e = Assert.Throws<COMException>(() => server.AS_GetRecords("Missing", -1, out recs, 0, "", ref parameters, ref owner));
                Assert.Equal("Unknown provider Missing.", e.Message);
            }
        }

        [Fact]
        public void ProviderNamesAndParamsComeFromTheServer()
        {
            using (var standIn = new StandIn())
            {
                int errors;
                object owner = null;
                standIn.Server.AS_ApplyUpdates("Names", new object[] { new object[] { 1 } }, 0, out errors, ref owner);

                Assert.Contains("Names", (object[])standIn.Server.AS_GetProviderNames());
                // GetParams answers with the provider name and its row count: one row was applied
                // above, so { "Names", 1 }.
                Assert.Equal(new object[] { "Names", 1 }, (object[])standIn.Server.AS_GetParams("Names", ref owner));
            }
        }

        [Fact]
        public void RowAndDataRequestsReachTheServer()
        {
            using (var standIn = new StandIn())
            {
                object owner = null;
                Assert.Equal(new object[] { 3, "x" }, (object[])standIn.Server.AS_RowRequest("Rows", new object[] { 3, "x" }, 1, ref owner));
                Assert.Equal(new object[] { "d", 4 }, (object[])standIn.Server.AS_DataRequest("Rows", new object[] { "d", 4 }));
                // DBNull.Value passed as Data is expected to come back as { "" }.
                Assert.Equal(new object[] { "" }, (object[])standIn.Server.AS_DataRequest("Rows", DBNull.Value));
            }
        }

        [Fact]
        public void ExecuteReturnsRefValues()
        {
            using (var standIn = new StandIn())
            {
                object parameters = null, owner = null;
                standIn.Server.AS_Execute("Exec", "delete all", ref parameters, ref owner);
                Assert.Equal("delete all", parameters);
            }
        }

        [Fact]
        public void GenericReturnsServerResultAndWrapsDBNull()
        {
            using (var standIn = new StandIn())
            {
                object data;
                Assert.Equal(2, standIn.Server.Generic(new object[] { "a", 1 }, out data));
                Assert.Equal(new object[] { "a", 1 }, (object[])data);
                Assert.Equal(1, standIn.Server.Generic(DBNull.Value, out data));
                Assert.Equal(new object[] { "" }, (object[])data);
            }
        }
    }
}
