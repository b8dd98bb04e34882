/*
 * Stores work items in the p2c_Tasks table and their binary data chunks through stored procedures,
 * on top of the BaseProvider helpers and their connection lock. CreateTasksDatabase runs the
 * embedded CreateTasksDatabase script and has to come before other calls on a new file. Chunk
 * writes, counts and clears, and task deletion, also serialize on syncTaskData, which SyncTaskData
 * exposes so callers can hold it across several calls; task value updates use a separate
 * synIndexing lock. AddTask, UpdateTaskRank, GetTasks and GetTaskData take only the connection
 * lock.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

using dorlafen.Interfaces.CaseDB;



namespace P2CDatabase
{
    public class TasksDataProvider : BaseProvider, ITasksProvider
    {
        public TasksDataProvider(string dbPath)
            : base(dbPath)
        {			
		}

        /// <summary>
        /// Runs without a transaction and without throwing, so a failing statement is only traced
        /// and the remaining statements still run.
        /// </summary>
        public void CreateTasksDatabase()
        {            
            ExecuteNonQueryScript("CreateTasksDatabase");
        }


        public int AddTask(string sessionId, string type, string value)
        {
            return AddTask(sessionId, type, value, 0, null);
        }

        /// <summary>
        /// The public overload fixes rank 0 and no transaction. The new id comes back as the
        /// procedure's scalar result and is unboxed straight to int.
        /// </summary>
        private int AddTask(string sessionId, string type, string value, int rank, FbTransaction transaction)
        {
            return (int)ExecuteScalar("p2c_AddTask", delegate(FbCommand command)
            {
                command.Transaction = transaction;
                command.Parameters.Add("@SessionId", FbDbType.VarChar, 36).Value = sessionId;
                command.Parameters.Add("@Type", FbDbType.VarChar, 100).Value = type;
                command.Parameters.Add("@Value", FbDbType.Text).Value = value;
                command.Parameters.Add("@Rank", FbDbType.Integer).Value = rank;
            });
        }

        public void DeleteTask(int id)
        {			
			// Shares syncTaskData with the chunk methods, so a task is not deleted while another
			// thread holding that lock adds, counts or clears its data.
			lock (syncTaskData)
			{
                ExecuteNonQuery("p2c_DeleteTask", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                });
			}
        }

		protected object synIndexing = new object();
		public void UpdateTaskValue(int id, string value)
        {
            lock (synIndexing)
            {
                ExecuteNonQuery("p2c_UpdateTaskValue", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                    command.Parameters.Add("@Value", FbDbType.Text).Value = value;
                });
            }
        }

        public void UpdateTaskRank(int id, int rank)
        {
            ExecuteNonQuery("p2c_UpdateTaskRank", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Rank", FbDbType.Integer).Value = rank;
            });
        }

        public void ClearTasks()
        {
            ExecuteNonQuery("delete from \"p2c_Tasks\"");
        }

        /// <summary>
        /// Reads every row into a list; SessionId goes through ToString so a database null becomes
        /// an empty string, while a null Id, Type, Value or Rank makes its cast throw.
        /// </summary>
        public List<dorlafen.Interfaces.CaseDB.Task> GetTasks()
        {
            List<dorlafen.Interfaces.CaseDB.Task> tasks = new List<dorlafen.Interfaces.CaseDB.Task>();

            ExecuteReader(" select * from \"p2c_Tasks\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    dorlafen.Interfaces.CaseDB.Task task = new dorlafen.Interfaces.CaseDB.Task();
                    task.Id = (int)reader["Id"];
                    task.SessionId = reader["SessionId"].ToString();
                    task.Type = (string)reader["Type"];
                    task.Value = (string)reader["Value"];
                    task.Rank = (int)reader["Rank"];
                    tasks.Add(task);
                }
            });

            return tasks;
        }

        private object syncTaskData = new object();
        public object SyncTaskData
        {
            get { return syncTaskData; }
        }
        /// <summary>
        /// Returns the procedure's result only when it is a boxed int; null, another numeric type
        /// such as a long, or the null left after a low-disk access violation all give 0.
        /// </summary>
        public int AddTaskData(int id, byte[] data)
        {
            object ret = null;
			lock (syncTaskData)
			{
                ret = ExecuteScalar("p2c_AddTaskData", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Task_Id", FbDbType.Integer).Value = id;
                    command.Parameters.Add("@Data", FbDbType.Binary).Value = data;
                });
			}

            if (ret is int)
            {
                return (int)ret;
            }
            return 0;
        }

        /// <summary>
        /// Same conversion as AddTaskData: anything but a boxed int reads as 0.
        /// </summary>
        public int GetTaskDataCount(int id)
        {
            object ret = null;
			lock (syncTaskData)
			{
                ret = ExecuteScalar("p2c_GetTaskDataCount", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Task_Id", FbDbType.Integer).Value = id;
                });
			}

            if (ret is int)
            {
                return (int)ret;
            }
            return 0;
        }

        public void GetTaskData(int id, ResultDataDelegate del)
        {
            GetTaskData(id, 0, int.MaxValue, del);
        }

        /// <summary>
        /// Each row becomes a TaskData passed to del while the reader is open and the connection
        /// lock is held, so other threads' provider calls wait until all rows are delivered.
        /// last_Id and maxCount go to the procedure unchanged; the shorter overload passes 0 and
        /// int.MaxValue.
        /// </summary>
        public void GetTaskData(int id, 
            int last_Id,
            int maxCount,
            ResultDataDelegate del)
        {
            ExecuteReader("p2c_GetTaskData", delegate(FbCommand command)
            {
                command.Parameters.Add("@Task_Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Last_Id", FbDbType.Integer).Value = last_Id;
                command.Parameters.Add("@MaxCount", FbDbType.Integer).Value = maxCount;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    del(new TaskData(reader));
                }
            });            
        }

        /// <summary>
        /// Clears under syncTaskData like the other chunk writers.
        /// </summary>
        public void ClearTaskData(int id)
        {
			lock (syncTaskData)
			{
                ExecuteNonQuery("p2c_ClearTaskData", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Task_Id", FbDbType.Integer).Value = id;
                });
			}
        }
    }
}
