/*
 * Priv reads private fields and calls private methods by reflection. Dialogs answers the modal
 * message boxes an action raises, using a Windows Forms timer. Db runs parameterised SQL against
 * the local kirin_res MySQL database. Tests run one at a time because they share that database,
 * the open forms and the base station process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Reaches the programs' private members, as their own events do.</summary>
    static class Priv
    {
        /// <summary>
        /// Non-public and static members are included, so designer fields and event handlers can be
        /// reached.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object o, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // each class in the chain is searched in turn, most derived first.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, All);
                if (m != null)
                    return m.Invoke(o, args);
            }
            throw new MissingMethodException(name);
        }
    }

    /// <summary>Answers the message boxes that an action shows, and returns their texts.</summary>
    static class Dialogs
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            // The Windows Forms timer ticks on the UI thread, so it keeps firing while a modal box
            // runs its own message loop. Setting DialogResult closes that box and lets the action
            // go on.
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Boxes are recognised by the name of their form type, and at most one box is
                    // answered per tick.
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(Priv.Get<string>(f, "msgbox_text"));
                        f.DialogResult = answer;
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing stops the timer, so it answers no box raised after the action returns.
                timer.Dispose();
            }
            return texts;
        }
    }

    static class Db
    {
        public const string Conn = "server=127.0.0.1;uid=root;password=;database=kirin_res;charset=utf8";

        /// <summary>Runs sql with the values as @p0, @p1, ...</summary>
        public static void Exec(string sql, params object[] values)
        {
            // Fill runs any statement; for one that returns no rows the table simply stays empty.
            Rows(sql, values);
        }

        public static DataTable Rows(string sql, params object[] values)
        {
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql, Conn);
            for (int i = 0; i < values.Length; i++)
                adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            return dt;
        }

        public static object Scalar(string sql, params object[] values)
        {
            // This throws when the query returns no rows. MySQL returns count(*) as a long, which
            // is why the tests compare against values such as 2L.
            return Rows(sql, values).Rows[0][0];
        }

        /// <summary>Empties every table.</summary>
        public static void Reset()
        {
            // Only base tables are listed, because views cannot be truncated.
            foreach (DataRow r in Rows("show full tables where Table_type='BASE TABLE'").Rows)
                Exec("truncate table `" + r[0] + "`");
        }
    }
}
