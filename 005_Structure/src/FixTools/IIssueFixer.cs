/*
 * Contract for database repairs: UpdateRequired gates whether FixIssue should run on a file.
 */
namespace Structure.FixTools
{
    public interface IIssueFixer
    {
        void FixIssue(string pathToDatabaseToUpdate);
        bool UpdateRequired();
    }
}
