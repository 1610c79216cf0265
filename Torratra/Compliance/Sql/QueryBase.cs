/*
 * Holds a database connection, set once in the constructor and readable only by derived classes.
 */
namespace Torratra.Compliance.SQL
{
    public class QueryBase
    {
        public QueryBase(IDatabaseConnection connection)
        {
            Connection = connection;
        }

        protected IDatabaseConnection Connection { get; private set; }
    }
}
