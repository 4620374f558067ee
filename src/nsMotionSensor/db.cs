using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using MyUtils;

// http://stackoverflow.com/questions/15429387/which-lock-should-be-used-when-writing-to-database-in-android
// https://components.xamarin.com/gettingstarted/sqlite-net


namespace nsMotionSensor
{
    public class VDVPoint
    {
        [PrimaryKey, AutoIncrement]
        public int  ID { get; set; }
        public string Route { get; set; }        // format of 2016y_07m_31d, needed a table primary key
        public string RouteRunNum { get; set; }        // format of 2016y_07m_31d, needed a table primary key!
        public string VDV { get; set; }
        public string Latitude { get; set; }        // cauculated as double
        public string Longitude { get; set; }
        public string Location_accuracy { get; set; }

        public string Datetimestamp { get; set; }   // format in bellow, use mytime.format("yyyy-MM-dd H:mm:ss:fff");
    }

    public class Route
    {
        [PrimaryKey, AutoIncrement]     // bus route number, follows the time format
        public int ID { get; set; }
        public string RouteName { get; set; }       // the bus route
        public string VDVSum { get; set; }          // time slice vdv summation, updated every second
    }

    public class Database : SQLiteConnection
    {
        private string tag = "SQLiteConnection";

        /// <summary>
        /// The second argument asks SQLite-net to store DateTime values as ticks.
        /// </summary>
        public Database(string path) : base(path, true)
        {
            CreateTable<Route>();
            CreateTable<VDVPoint>();
        }

        private readonly object _synclock = new object();
        /// <summary>
        /// Inserts through the connection that is passed in, not this one, and takes no lock.
        /// </summary>
        public void AddVDVPoint(SQLiteConnection db, VDVPoint point)
        {
            db.Insert(point);
        }

        public IEnumerable<VDVPoint> QueryAllPoints()
        {
            // Datetimestamp is a string, so this ordering is text order; it matches time order
            // only with fixed-width, zero-padded fields.
            return this.Table<VDVPoint>().OrderBy(s => s.Datetimestamp);
        }

        public void closeTable()
        {
            this.Close();
        }

        // setup another db containing the bus route names: ID, name,
        public void AddRoute(Route route)
        {
            lock(_synclock)
            {
                this.Insert(route);
            }
        }

        public void DelRouteByID(long rowID)
        {
            lock (_synclock)
            {
                // Deletes by primary key ID, not by position in any listing.
                this.Delete<Route>(rowID);                  // this is by index numnber, not sort order
            }
        }

        public void DelRouteByName(string routename)
        {
            if (routename != null)
            {
                // Deleting rows while iterating the same table query relies on SQLite-net reading
                // results before the loop body runs.
                foreach (Route r in this.Table<Route>().Where(r => r.RouteName.Equals(routename)))
                {
                    this.Delete<Route>(r.ID);               // this is by actually database index ID!
                }
            }
            
        }

        public IEnumerable<Route> QueryAllRoute()
        {
            return this.Table<Route>().OrderBy(s => s.ID);
        }
        
        public List<string> QueryAllUniqueRouteName()
        {
            // Names are listed in ID order, with duplicates removed and the first-seen order kept.
            return QueryAllRoute().Select(s => s.RouteName).Distinct().ToList();
        }

        public void renameRoute(string oldName, string newName)
        {
            // String equality comparison; a null oldName matches no rows.
            var q = this.Table<Route>().Where(s => s.RouteName.Equals(oldName));
            if (q.Count() > 0)
            {
                foreach (Route r in q)
                {
                    // AutoIncrement IDs start at 1, so this skips only rows that were never saved.
                    if (r.ID != 0)
                    {
                        r.RouteName = newName;
                        this.Update(r);
                    }
                }
            }
        }

        public List<string> QueryVDVSumFromRoute(string routename)
        {
            // A route may have several rows, so this returns one VDVSum string per row, in no
            // fixed order.
            return this.Table<Route>().Where(s => s.RouteName.Equals(routename)).Select(s => s.VDVSum).ToList();
        }


    }

}
