/*
 * Builds two-level tree data for browsing photo records in the SQLite table LatLongDetails by date
 * or by place. The static query helpers return DataTables of distinct years, cities or months,
 * using pbmSqliteHelper.readerQuery. The GetAll overloads call these helpers in nested loops:
 * cities or years first, then years, then months. Each WorldArea becomes a top node, and each
 * month becomes a Country child labelled like "Mar 2019". Each child carries its month, its year,
 * its city when there is one, and a view tag. An exception inside a loop skips only that row, so a
 * tree may come back partial or empty rather than failing.
 */
using FlickrNet;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;

namespace Organizer
{
    public class WorldArea
    {
        private string _name = "";
        /// <summary>
        /// _countries stays null until the Countries getter first reads it, or until a constructor
        /// or setter assigns it.
        /// </summary>
        private ObservableCollection<Country> _countries = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public WorldArea() { ; }

        /// <summary>
        /// Contstructor
        /// </summary>
        /// <param name="name"></param>
        public WorldArea(string name) : this(name, null) { }

        /// <summary>
        /// The list passed in is stored as given; a null list is replaced by an empty one on first
        /// read of Countries.
        /// </summary>
        public WorldArea(string name, ObservableCollection<Country> contries)
        {
            _name = name;
            _countries = contries;
        }

        
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ImageUrl { get { return "../images/folder-selected-icon.png"; } }

        /// <summary>
        /// The getter creates the list on demand, so callers can call Add on it without checking
        /// for null.
        /// </summary>
        public ObservableCollection<Country> Countries
        {
            get
            {
                if (_countries == null)
                    _countries = new ObservableCollection<Country>();

                return _countries;
            }

            set
            {
                _countries = value;
            }
        }

        
        #region Static Methods

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. A null value stays null, and string concatenation then turns it
        /// into an empty string, which gives City =''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null) { return null; }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a month number into zero-padded text, for example 7 gives "07". Any value outside
        /// 1 to 12 gives an empty string.
        /// </summary>
        public static string GetMonthInTwoDigit(int month)
        {
            string monthsInTwoDigits = "";
            try
            {
                if (month == 1) { monthsInTwoDigits = "01"; }
                else if (month == 2) { monthsInTwoDigits = "02"; }
                else if (month == 3) { monthsInTwoDigits = "03"; }
                else if (month == 4) { monthsInTwoDigits = "04"; }
                else if (month == 5) { monthsInTwoDigits = "05"; }
                else if (month == 6) { monthsInTwoDigits = "06"; }
                else if (month == 7) { monthsInTwoDigits = "07"; }
                else if (month == 8) { monthsInTwoDigits = "08"; }
                else if (month == 9) { monthsInTwoDigits = "09"; }
                else if (month == 10) { monthsInTwoDigits = "10"; }
                else if (month == 11) { monthsInTwoDigits = "11"; }
                else if (month == 12) { monthsInTwoDigits = "12"; }

                return monthsInTwoDigits;
            }
            catch (Exception ex) { return monthsInTwoDigits; }
        }

        /// <summary>
        /// Builds the labels used for the tree nodes. The abbreviations are not all the same
        /// length: "June", "July" and "Sept" have four letters. A month outside 1 to 12 gives an
        /// empty string, so the label would become " 2019".
        /// </summary>
        public static string GetMonthName(int month)
        {
            string monthName = "";
            try
            {
                if (month == 1) { monthName = "Jan"; }
                else if (month == 2) { monthName = "Feb"; }
                else if (month == 3) { monthName = "Mar"; }
                else if (month == 4) { monthName = "Apr"; }
                else if (month == 5) { monthName = "May"; }
                else if (month == 6) { monthName = "June"; }
                else if (month == 7) { monthName = "July"; }
                else if (month == 8) { monthName = "Aug"; }
                else if (month == 9) { monthName = "Sept"; }
                else if (month == 10) { monthName = "Oct"; }
                else if (month == 11) { monthName = "Nov"; }
                else if (month == 12) { monthName = "Dec"; }

                return monthName;
            }
            catch (Exception ex) { return monthName; }
        }

        /// <summary>
        /// Both dates are formatted as yyyy-MM-dd to match SQLite's date() function. BETWEEN
        /// includes both ends. The column alias "year" is the name GetAll reads, so it must match
        /// there.
        /// </summary>
        public static DataTable getDistinct_Year_Custom(DateTime st_date, DateTime end_date)
        {
            DataTable YearsFromDb = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT strftime('%Y',Img_Date) as year FROM LatLongDetails where "
                        +"  Img_Date is not null and  Img_Date between date('" + st_date.ToString("yyyy-MM-dd") + "') and date('" + end_date.ToString("yyyy-MM-dd") + "') order by Img_Date";
                        
                YearsFromDb = pbmSqliteHelper.readerQuery(selectQuery);
                return YearsFromDb;
            }
            catch (Exception ex) { return YearsFromDb; }
        }

        /// <summary>
        /// This query and getDistinct_YearsByCity use the alias "years", not "year". The place-view
        /// branches of GetAll read "years", so renaming either alias breaks the matching reads.
        /// </summary>
        public static DataTable getDistinct_YearsByCity_Custom(string cityName, DateTime startDate, DateTime endDate) 
        {
            DataTable yearsByCityFromDatabase = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT strftime('%Y',Img_Date) as years FROM LatLongDetails where City ='"+EscapeSqlValue(cityName)+"' and Img_Date between date('"
                        + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";

                yearsByCityFromDatabase = pbmSqliteHelper.readerQuery(selectQuery);
                return yearsByCityFromDatabase;
            }
            catch (Exception ex) { return yearsByCityFromDatabase; }
        }
        
        public static DataTable getDistinct_Year()
        {
            DataTable YearsFromDb = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT strftime('%Y',Img_Date) as year FROM LatLongDetails where "
                        +"  Img_Date is not null order by Img_Date";
                YearsFromDb = pbmSqliteHelper.readerQuery(selectQuery);
                return YearsFromDb;
            }
            catch (Exception ex) { return YearsFromDb; }
        }

        /// <summary>
        /// Rows whose City is empty are filtered out. Rows whose City is NULL are filtered out too,
        /// because NULL != '' evaluates to NULL in SQL.
        /// </summary>
        public static DataTable getDistinct_City()
        {
            DataTable distinctCities = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT City as city FROM LatLongDetails where city!='' order by City";
                distinctCities = pbmSqliteHelper.readerQuery(selectQuery);
                return distinctCities;
            }
            catch (Exception ex) { return distinctCities; }
        }

        public static DataTable getDistinct_YearsByCity(string cityName)
        {
            DataTable yearsByCityName = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT strftime('%Y',Img_Date) as years FROM LatLongDetails where "
                        + "City ='" + EscapeSqlValue(cityName) + "' order by Img_Date";
                yearsByCityName = pbmSqliteHelper.readerQuery(selectQuery);
                return yearsByCityName;
            }
            catch (Exception ex) { return yearsByCityName; }
        }

        /// <summary>
        /// strftime('%m') returns zero-padded text from "01" to "12". The year is compared as
        /// quoted text because strftime('%Y') returns text.
        /// </summary>
        public static DataTable getDistinct_MonthsByCityByYears(string cityName, int year)
        {
            DataTable monthsByCityByYears = new DataTable();
            try
            {
                string selectQuery = "Select DISTINCT strftime('%m',Img_Date) month " 
                                    +" FROM LatLongDetails where "+ "City ='" + EscapeSqlValue(cityName) + "' and strftime('%Y',Img_Date) = '" + year + "' order by Img_Date";
                monthsByCityByYears = pbmSqliteHelper.readerQuery(selectQuery);
                return monthsByCityByYears;
            }
            catch (Exception ex) { return monthsByCityByYears; }
        }

        /// <summary>
        /// The year is wrapped in quotes because strftime returns text. In SQLite, an integer and a
        /// text value never compare equal, so an unquoted year would match no rows.
        /// </summary>
        public static DataTable getMonthsByYear(int year)
        {
            DataTable MonthsFromDb = new DataTable();
            try
            {
                string selectQuery = "SELECT DISTINCT strftime('%m',Img_Date) as month " +
                            "FROM LatLongDetails where strftime('%Y', Img_Date) =" + "'" + year + "'" + " order by Img_Date";
                MonthsFromDb = pbmSqliteHelper.readerQuery(selectQuery);
                return MonthsFromDb;
            }
            catch (Exception ex) { return MonthsFromDb; }
        }

        /// <summary>
        /// The months of the year that have photos between the two dates, of the city or, when
        /// cityName is empty, of every place.
        /// </summary>
        public static DataTable getMonthsByYear_Custom(string cityName, int year, DateTime st_date, DateTime end_date)
        {
            DataTable MonthsFromDb = new DataTable();
            try
            {
                // The condition (@city = '' or City = @city) makes an empty cityName match every
                // row. This lets the date view and the place view share one query.
                string selectQuery = "SELECT DISTINCT strftime('%m',Img_Date) as month FROM LatLongDetails where strftime('%Y', Img_Date) = @year"
                    + " and (@city = '' or City = @city) and Img_Date between date(@start) and date(@end) order by Img_Date";
                // The year is passed as a string for the same text-comparison reason as in
                // getMonthsByYear. The dates use yyyy-MM-dd like the other range queries.
                MonthsFromDb = pbmSqliteHelper.readerQuery(selectQuery, new SQLiteParameter("@year", year.ToString()), new SQLiteParameter("@city", cityName),
                    new SQLiteParameter("@start", st_date.ToString("yyyy-MM-dd")), new SQLiteParameter("@end", end_date.ToString("yyyy-MM-dd")));
                return MonthsFromDb;
            }
            catch (Exception ex) { return MonthsFromDb; }
        }

        /// <summary>
        /// Builds a single root for one city, named customViewName, with one "PLACE VIEW" child for
        /// each month in each of its years. An empty selectedCity returns an empty collection. For
        /// example, Paris with photos in March and November 2019 gives the children "Mar 2019" and
        /// "Nov 2019", with Selected_Month "03" and "11".
        /// </summary>
        public static ObservableCollection<WorldArea> GetAll(String optionChoosen, string Menu_Type, string selectedCity, string customViewName)
        {
            ObservableCollection<WorldArea> worldAreaTree = new ObservableCollection<WorldArea>();
            try
            {
                if (selectedCity!="")
                {
                    if (selectedCity != "")
                    {
                        WorldArea worldArea = null;
                        worldArea = new WorldArea();
                        worldArea.Name = customViewName;
                        DataTable YearsFromDb = new DataTable();
                        YearsFromDb = getDistinct_YearsByCity(selectedCity);
                        for (int j = 0; j < YearsFromDb.Rows.Count; j++)
                        {
                            try
                            {
                                DataTable MonthsFromDb = new DataTable();
                                // Convert.ToInt32 turns the year text, for example "2019", back
                                // into an int for the month query.
                                MonthsFromDb = getDistinct_MonthsByCityByYears(selectedCity, Convert.ToInt32(YearsFromDb.Rows[j]["years"]));
                                for (int i = 0; i < MonthsFromDb.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string MonthName = GetMonthName(Convert.ToInt32(MonthsFromDb.Rows[i]["month"]));
                                        // Name uses the month's short name, while Selected_Month
                                        // keeps the two-digit text from the database, for example
                                        // "03".
                                        worldArea.Countries.Add(new Country(MonthName + " " + YearsFromDb.Rows[j]["years"].ToString(), selectedCity, MonthsFromDb.Rows[i]["month"].ToString(), YearsFromDb.Rows[j]["years"].ToString(), "PLACE VIEW"));
                                    }
                                    catch (Exception ex) { }
                                }
                            }
                            catch (Exception ex) { }
                        }
                        // The root is only added when at least one month was found, so a city with
                        // no dated rows gives an empty collection.
                        if (worldArea.Countries.Count > 0) { worldAreaTree.Add(worldArea); }
                    }

                }
            }
            catch (Exception ex) { }
            return worldAreaTree;
        }
        
        /// <summary>
        /// Limits the tree to rows dated between startDate and endDate. An empty selectedCity gives
        /// one root per year. Any other value gives a single root named after the city.
        /// </summary>
        public static ObservableCollection<WorldArea> GetAll(String optionChoosen, string Menu_Type, DateTime startDate, DateTime endDate, string selectedCity, string customViewName)
        {
            ObservableCollection<WorldArea> worldAreaTree = new ObservableCollection<WorldArea>();
            try
            {
                // Date view: each root is named by its year, and its "DATE VIEW" children carry no
                // city. An empty string is passed to getMonthsByYear_Custom so that its query
                // matches every city.
                if (selectedCity == "")
                {
                    DataTable YearsFromDb = new DataTable();
                    YearsFromDb = getDistinct_Year_Custom(startDate, endDate);
                    WorldArea worldArea = null;
                    for (int j = 0; j < YearsFromDb.Rows.Count; j++)
                    {
                        try
                        {
                            worldArea = new WorldArea();
                            worldArea.Name = YearsFromDb.Rows[j]["year"].ToString();
                            
                            DataTable MonthsFromDb = new DataTable();
                            // The year column is "year" here because getDistinct_Year_Custom uses
                            // that alias.
                            MonthsFromDb = getMonthsByYear_Custom("", Convert.ToInt32(YearsFromDb.Rows[j]["year"]), startDate, endDate);
                            for (int i = 0; i < MonthsFromDb.Rows.Count; i++)
                            {
                                try
                                {
                                    string MonthName = GetMonthName(Convert.ToInt32(MonthsFromDb.Rows[i]["month"]));
                                    worldArea.Countries.Add(new Country(MonthName + " " + YearsFromDb.Rows[j]["year"].ToString(), MonthsFromDb.Rows[i]["month"].ToString(), YearsFromDb.Rows[j]["year"].ToString(), "DATE VIEW"));
                                }
                                catch (Exception ex) { }
                            }
                            // A year root is added even when no months came back for it, unlike
                            // the city root further down.
                            worldAreaTree.Add(worldArea);
                        }
                        catch (Exception ex) { }
                    }
                }
                else
                {
                    {
                        WorldArea worldArea = null;
                        worldArea = new WorldArea();
                        worldArea.Name = selectedCity;
                        DataTable YearsFromDb = new DataTable();
                        // Place view within the date range: both the year query and the month
                        // query filter by city and by the date range.
                        YearsFromDb = getDistinct_YearsByCity_Custom(selectedCity, startDate, endDate);
                        for (int j = 0; j < YearsFromDb.Rows.Count; j++)
                        {
                            try
                            {
                                DataTable MonthsFromDb = new DataTable();
                                MonthsFromDb = getMonthsByYear_Custom(selectedCity, Convert.ToInt32(YearsFromDb.Rows[j]["years"]), startDate, endDate);
                                for (int i = 0; i < MonthsFromDb.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string MonthName = GetMonthName(Convert.ToInt32(MonthsFromDb.Rows[i]["month"]));
                                        worldArea.Countries.Add(new Country(MonthName + " " + YearsFromDb.Rows[j]["years"].ToString(), selectedCity, MonthsFromDb.Rows[i]["month"].ToString(), YearsFromDb.Rows[j]["years"].ToString(), "PLACE VIEW"));
                                    }
                                    catch (Exception ex) { }
                                }
                            }
                            catch (Exception ex) { }
                        }
                        // The city root is only added when it has at least one month in the range.
                        if (worldArea.Countries.Count > 0) { worldAreaTree.Add(worldArea); }
                    }
                    
                }
            }
            catch (Exception ex) { }
            return worldAreaTree;
        }

        /// <summary>
        /// Builds the full, unfiltered tree. The comparisons use ToUpper, so the menu and option
        /// names match in any case. "DUPLICATES" and any option other than the two views return an
        /// empty collection.
        /// </summary>
        public static ObservableCollection<WorldArea> GetAll(String optionChoosen, string Menu_Type)
        {
            ObservableCollection<WorldArea> worldAreaTree = new ObservableCollection<WorldArea>();
            if (Menu_Type.ToUpper() == "DUPLICATES")
            {
            }
            else if (optionChoosen.ToUpper() == "DATE VIEW")
            {
                // One root per year that has a non-null Img_Date, with one "DATE VIEW" child for
                // each month found in that year.
                DataTable YearsFromDb = new DataTable();
                YearsFromDb = getDistinct_Year();
                WorldArea worldArea = null;
                for (int j = 0; j < YearsFromDb.Rows.Count; j++)
                {
                    try
                    {
                        worldArea = new WorldArea();
                        worldArea.Name = YearsFromDb.Rows[j]["year"].ToString();
                        
                        DataTable MonthsFromDb = new DataTable();
                        MonthsFromDb = getMonthsByYear(Convert.ToInt32(YearsFromDb.Rows[j]["year"]));
                        for (int i = 0; i < MonthsFromDb.Rows.Count; i++)
                        {
                            try
                            {
                                string MonthName = GetMonthName(Convert.ToInt32(MonthsFromDb.Rows[i]["month"]));
                                worldArea.Countries.Add(new Country(MonthName + " " + YearsFromDb.Rows[j]["year"].ToString(), MonthsFromDb.Rows[i]["month"].ToString(), YearsFromDb.Rows[j]["year"].ToString(), "DATE VIEW"));
                            }
                            catch (Exception ex) { }
                        }
                        // Each year root is added whether or not it has any months.
                        worldAreaTree.Add(worldArea);
                    }
                    catch (Exception ex) { }
                }
            }
            else if (optionChoosen.ToUpper().Equals("PLACE VIEW"))
            {
                // One root per non-empty city. The number of queries grows as one for the city
                // list, plus one per city, plus one per city-year.
                DataTable distinctCities = new DataTable();
                distinctCities = getDistinct_City();
                WorldArea worldArea = null;
                for (int x = 0; x < distinctCities.Rows.Count; x++)
                {
                    try
                    {
                        worldArea = new WorldArea();
                        worldArea.Name = distinctCities.Rows[x]["city"].ToString();
                        
                        DataTable YearsFromDb = new DataTable();
                        YearsFromDb = getDistinct_YearsByCity(distinctCities.Rows[x]["city"].ToString());
                        for (int j = 0; j < YearsFromDb.Rows.Count; j++)
                        {
                            try
                            {

                                DataTable MonthsFromDb = new DataTable();
                                MonthsFromDb = getDistinct_MonthsByCityByYears(distinctCities.Rows[x]["city"].ToString(), Convert.ToInt32(YearsFromDb.Rows[j]["years"]));
                                for (int i = 0; i < MonthsFromDb.Rows.Count; i++)
                                {
                                    try
                                    {
                                        string MonthName = GetMonthName(Convert.ToInt32(MonthsFromDb.Rows[i]["month"]));
                                        // Each child gets the city as City_Name, so a node can
                                        // later be tied back to its place and month.
                                        worldArea.Countries.Add(new Country(MonthName + " " + YearsFromDb.Rows[j]["years"].ToString(), distinctCities.Rows[x]["city"].ToString(), MonthsFromDb.Rows[i]["month"].ToString(), YearsFromDb.Rows[j]["years"].ToString(), "PLACE VIEW"));
                                    }
                                    catch (Exception ex) { }
                                }
                            }
                            catch (Exception ex) { }
                        }
                        // Each city root is added even if its year or month queries returned no
                        // rows.
                        worldAreaTree.Add(worldArea);
                    }
                    catch (Exception ex) { }
                }
            }
            return worldAreaTree;
        }

        #endregion

        /// <summary>
        /// Returns object's default text, the type name, not Name.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// A child node in the tree for one month of one year, carrying the values GetAll sets for its
    /// view.
    /// </summary>
    public class Country
    {
        public Country() : this("") { }

        public Country(string name) { Name = name; }
        public string Name { get; set; }
        public string ImageUrl { get { return "../images/folder-selected-icon.png"; } }
        public string City_Name { get; set; }
        public string Selected_Month { get; set; }
        public string Selected_Year { get; set; }
        public string Source { get; set; }

        /// <summary>
        /// Used by the date view. City_Name is left null here.
        /// </summary>
        public Country(string name, string selected_month, string selected_year, string from_source)
        {
            Name = name;
            Selected_Month = selected_month;
            Selected_Year = selected_year;
            Source = from_source;
        }

        /// <summary>
        /// Used by the place view. It sets City_Name to the city the month belongs to.
        /// </summary>
        public Country(string name, string city, string selected_month, string selected_year, string from_source)
        {
            Name = name;
            City_Name = city;
            Selected_Month = selected_month;
            Selected_Year = selected_year;
            Source = from_source;
        }
    }
}
