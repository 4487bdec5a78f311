/*
 * Offers create and commit transaction calls whose bodies do nothing.
 */
namespace Lorvolin.FMGenetec.Sdk
{
    public class TransactionManager 
    {
        public void CreateTransaction()
        {        
        }

        public void CommitTransaction()
        {
        }
    }
}
