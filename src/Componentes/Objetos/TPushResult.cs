/*
 * Multicast send outcome: success, failure and canonical_ids counts, plus a results array where
 * each entry has a message_id or an error.
 */
namespace Componentes
{
    public class TResult
    {
        public string message_id;
        public string error;
    }

    public class TPushResult
    {
        public long multicast_id;
        public int success;
        public int failure;
        public int canonical_ids;
        public TResult[] results;
    }
}
