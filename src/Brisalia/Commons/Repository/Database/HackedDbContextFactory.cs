using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
