using System;
using GARTATRO.BLL;

// Installs a database with an admin password, adds the sample data and prints what the library reports.
// Usage: dotnet run --project example -- [admin password]
var password = args.Length > 0 ? args[0] : "admin123";
var install = new LSInstall();
var pub = new LSPublic();

Console.WriteLine("CreateTableLS: " + (install.CreateTableLS(password).StrException ?? "OK"));
Console.WriteLine("TestConn: " + (install.TestConn().StrException ?? "OK"));
Console.WriteLine("InsExample: " + (install.InsExample("123456", "999999").StrException ?? "OK"));
Console.WriteLine("ls_staff rows: " + pub.Rows("ls_staff"));
Console.WriteLine("ls_guestbook rows: " + pub.Rows("ls_guestbook"));
Console.WriteLine("admin with this password: " + pub.Rows("ls_managers", "managerspwd", password));
Console.WriteLine("ProjectName: " + pub.ProjectName());
Console.WriteLine("Version: " + pub.LSOA01Ver().Ver);
