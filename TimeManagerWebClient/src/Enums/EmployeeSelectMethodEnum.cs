/*
 * How an employee is chosen: by entering a code, or from a list.
 */
namespace TimeManagerWebClient.Enums
{
    public enum EmployeeSelectMethodEnum
    {
        EmployeeCode,
        EmployeeList
    }
}
