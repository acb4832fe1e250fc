/*
 * Keeps the current user's details in static fields and records saved plans in a local SQLite
 * file. The static constructor fills the fields once, on first use of the class, from settings
 * that fall back to defaults. InsertPlan opens a new connection on every call, creates the
 * UserPlan table if it is missing and adds one row.
 */
using UnityEngine;
using Microsoft.Data.Sqlite;

/// <summary>
/// 当前登录用户与本地方案记录
/// </summary>
public static class UserDataHelper
{
    public static string User_Name;         //用户名
    public static string Brand;             //品牌ID
    public static string Brand_Name;        //品牌名称
    public static string Loginway;          //登录方式（1：在线登录）
    public static string Role;              //角色（5：免费用户）
    public static string Permissions;       //权限标记，每位 0/1（[1] 相册，[6] 方案仅下载）

    static UserDataHelper()
    {
        SignIn();
    }

    /// <summary>
    /// 登录的替身(程序没有登录)：设置中的用户，在线登录，免费用户
    /// </summary>
    static void SignIn()
    {
        User_Name = GlobalClass.Setting("DRAWHOME_USER", "designer");
        Brand = GlobalClass.Setting("DRAWHOME_BRAND", "1");
        Brand_Name = GlobalClass.Setting("DRAWHOME_BRAND_NAME", "DrawHome");
        Loginway = "1";
        Role = "5";
        Permissions = "0000000";
    }

    /// <summary>
    /// 保存本地方案记录（SQLite：persistentDataPath/UserData.db）
    /// </summary>
    public static void InsertPlan(string planName, string sceneName, string time)
    {
        // Opening the connection creates UserData.db under persistentDataPath when the file is
        // absent; the using block closes the connection even when the insert throws.
        using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Application.persistentDataPath + "/UserData.db" }.ToString()))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            // Both statements run in one ExecuteNonQuery call, with the values bound as
            // parameters. For example, a plan named Kitchen gets a Plan_Path of GetUserPlan_Path()
            // plus "/Kitchen".
            command.CommandText = "CREATE TABLE IF NOT EXISTS UserPlan (Plan_Id INTEGER PRIMARY KEY AUTOINCREMENT, Plan_Name TEXT, Scene_Number TEXT, Plan_Path TEXT, Plan_Time TEXT);" +
                "INSERT INTO UserPlan (Plan_Name, Scene_Number, Plan_Path, Plan_Time) VALUES ($name, $scene, $path, $time);";
            command.Parameters.AddWithValue("$name", planName);
            command.Parameters.AddWithValue("$scene", sceneName);
            command.Parameters.AddWithValue("$path", GlobalClass.GetUserPlan_Path() + "/" + planName);
            command.Parameters.AddWithValue("$time", time);
            command.ExecuteNonQuery();
        }
    }
}
