using System;
using System.Collections.Generic;

namespace Melmevo.Information
{
    /// <summary>
    /// Holds a static list of the availiable departments and their corresponding employees
    /// </summary>
    public static class EmployeeInformation
    {
        /// <summary>
        /// Holds a static list of the employees at Melmevo
        /// </summary>
        static List<Employee> Employees;

        /// <summary>
        /// Builds the internal list of Employees first time EmployeeInformation is called
        /// </summary>
        static EmployeeInformation()
        {
            // The static constructor runs once, before the first use of this class. The list is
            // not changed afterwards, so every lookup reads the same data.
            Employees = new List<Employee>();
            Employees.Add(new Employee("alan porter", JobTypes.development));
            Employees.Add(new Employee("ben walsh", JobTypes.development));
            Employees.Add(new Employee("colin reeves", JobTypes.development));
            Employees.Add(new Employee("dean harper", JobTypes.development));
            Employees.Add(new Employee("eddie marsh", JobTypes.production));
            Employees.Add(new Employee("fiona lane", JobTypes.administration));
            Employees.Add(new Employee("grace hollis", JobTypes.administration));
            Employees.Add(new Employee("henry dawson", JobTypes.development));
            Employees.Add(new Employee("ivan lane", JobTypes.production));
            Employees.Add(new Employee("jonas weber", JobTypes.support));
            Employees.Add(new Employee("keith morrow", JobTypes.management));
            Employees.Add(new Employee("liam barker", JobTypes.production));
            Employees.Add(new Employee("maria pike", JobTypes.administration));
            Employees.Add(new Employee("neil crawford", JobTypes.management));
            Employees.Add(new Employee("olive grant", JobTypes.production));
            Employees.Add(new Employee("paul renton", JobTypes.testing));
            Employees.Add(new Employee("quinn abbot", JobTypes.administration));
            Employees.Add(new Employee("rolf brandt", JobTypes.support));
            Employees.Add(new Employee("simon ford", JobTypes.production));
            Employees.Add(new Employee("tobias keller", JobTypes.support));
            Employees.Add(new Employee("victor hale", JobTypes.testing));
            Employees.Add(new Employee("victor steele", JobTypes.testing));
            Employees.Add(new Employee("adam frost", JobTypes.production));
            Employees.Add(new Employee("bruce nolan", JobTypes.production));
            Employees.Add(new Employee("adam quill", JobTypes.testing));
            Employees.Add(new Employee("carla dunn", JobTypes.production));
            Employees.Add(new Employee("diane webb", JobTypes.administration));
            Employees.Add(new Employee("gavin hurst", JobTypes.testing));
            Employees.Add(new Employee("gavin pratt", JobTypes.testing));
            Employees.Add(new Employee("spirant", JobTypes.testing));
            Employees.Add(new Employee("cabletester", JobTypes.testing));
            Employees.Add(new Employee("elliot cole", JobTypes.testing));
            Employees.Add(new Employee("hannah vance", JobTypes.testing));
            Employees.Add(new Employee("ross kendall", JobTypes.production));
            Employees.Add(new Employee("tom ashby", JobTypes.production));
            Employees.Add(new Employee("owen blake", JobTypes.production));
            Employees.Add(new Employee("luke garner", JobTypes.testing));
            Employees.Add(new Employee("nick foley", JobTypes.testing));
            Employees.Add(new Employee("dylan rourke", JobTypes.testing));
        }

        public static bool IsUserAnEmployee()
        {
            // This makes a domain check and a full list scan on each call. Nothing is cached, so a
            // change of domain or user name takes effect on the next call.
            return GetEmployee() != null;
        }

        public static bool IsUserProductionDepartment()
        {
            return CheckDepartment(JobTypes.production);
        }

        public static bool IsUserDevelopmentDepartment()
        {
            return CheckDepartment(JobTypes.development);
        }

        public static bool IsUserSupportDepartment()
        {
            return CheckDepartment(JobTypes.support);
        }

        public static bool IsUserTestingDepartment()
        {
            return CheckDepartment(JobTypes.testing);
        }

        private static bool CheckDepartment(JobTypes jobType)
        {
            // Starts as false so that a non-employee, or a user off the work domain, is never
            // reported as being in any department.
            bool userIsInRequestedDepartment = false;
            Employee user = GetEmployee();

            if (user != null)
            {
                // The result is true only for an exact department match. An employee has one
                // department, so at most one of the IsUser...Department methods returns true.
                userIsInRequestedDepartment = (user.JobType == jobType);
            }

            return userIsInRequestedDepartment;
        }

        /// <summary>
        /// Returns an Employee with a User Name that matches Environment.UserName (converted to lowercase).
        /// If the user is not an employee this method returns null.
        /// </summary>
        /// <returns>An employee who's User Name mathes Environment.UserName.
        /// If the user is not an employee, returns null.</returns>
        private static Employee GetEmployee()
        {
            // Stays null unless the domain check passes. Off the work domain, every check in this
            // class returns false, even for a listed name.
            Employee employee = null;

            // Are we inside the work network.
            if (IsAtWork())
            {
                foreach (Employee ltEmployee in Employees)
                {
                    // Only the login name is lowercased, and the comparison is an exact,
                    // case-sensitive string match, so every name in the list must be stored in
                    // lowercase. Any extra space or different spelling in the login name means no
                    // match.
                    if (ltEmployee.Name == System.Environment.UserName.ToLower())
                    {
                        employee = ltEmployee;
                        // Stops at the first match. If a name were listed twice, the later entry's
                        // department would never be used.
                        break;
                    }
                }
            }

            // If you haven't been able to find the user as an employee return null.
            return employee;
        }

        /// <summary>
        /// Determines if you have logged onto a computer that is connected to
        /// the work domain's Network.
        /// </summary>
        /// <returns>True if at Melmevo, false if you are at another place</returns>
        private static bool IsAtWork()
        {
            // At work this computer should be logged onto the work domain
            return (Environment.UserDomainName == "CORPNET");
        }
    }

    #region Employee Class
    /// <summary>
    /// Holds information for a single Employee e.g. Name and JobType
    /// </summary>
    internal class Employee
    {
        /// <summary>
        /// Stores the Employees Name.
        /// </summary>
        private string name;

        /// <summary>
        /// Stroes the Employees JobType.
        /// </summary>
        private JobTypes jobType;

        /// <summary>
        /// Get the Employees Name.
        /// </summary>
        internal string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Get the Employees JobType
        /// </summary>
        internal JobTypes JobType
        {
            get { return jobType; }
        }

        /// <summary>
        /// Creates a new employee with the specified Name and JobType
        /// </summary>
        /// <param name="Name">The Employees Name</param>
        /// <param name="JobType">The Department the Employee is in</param>
        internal Employee(string Name, JobTypes JobType)
        {
            // The fields are set only here and have no setters, so an Employee cannot change after
            // it is created.
            name = Name;
            jobType = JobType;
        }
    }
    #endregion

    #region JobTypes Enum
    /// <summary>
    /// Lists availiable departments 
    /// </summary>
    internal enum JobTypes
    {
        development,
        production,
        testing,
        management,
        administration,
        support
    }
    #endregion
}
