// The tests reach the program's internal classes (the ticket and report builders).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Pridabex.Tests")]
