/*
 * Opens a Telerik OpenAccess context, updates the schema, and seeds ten Spyder rows. It then adds
 * two more Spyder rows and one Spyder2 row, and prints the title and authors of every Spyder.
 * Every entity is created and read by its type-name string rather than through a compiled class.
 */
using System;
using System.Linq;
using Forum.Data;
using Forum.Data.Model;
using Telerik.OpenAccess;


namespace ConsoleApplication1
{
    class TestMain
    {
        static void Main(string[] args)
        {
            // The context is disposed when this block ends, so the query must be fully enumerated
            // inside it.
            using (var context = new ForumFluentModel())
            {
                // Update the database schema.
                context.UpdateSchema();

                SeedDatabase(context);

                // With dynamic, member lookup happens at run time, so a misspelled member name
                // fails only when the line runs.
                dynamic dataItem = context.CreateInstance("Forum.Data.Model.Spyder");
                dataItem.createdAt = DateTime.UtcNow;
                dataItem.createdBy = "Admin";
                dataItem.modifiedAt = DateTime.UtcNow;
                dataItem.modifiedBy = "Admin";

                context.Add(dataItem);
                context.SaveChanges();


                DataItem spyderItem = context.CreateInstance("Forum.Data.Model.Spyder") as DataItem;
                spyderItem.CreatedAt = DateTime.UtcNow;
                spyderItem.CreatedBy = "Admin";
                spyderItem.ModifiedAt = DateTime.UtcNow;
                spyderItem.ModifiedBy = "Admin";

                context.Add(spyderItem);
                context.SaveChanges();


                DataItem instance = context.CreateInstance("Forum.Data.Model.Spyder2") as DataItem;
                instance.CreatedAt = DateTime.UtcNow;
                instance.CreatedBy = "Admin";
                instance.ModifiedAt = DateTime.UtcNow;
                instance.ModifiedBy = "Admin";

                context.Add(instance);
                // Title is set by field name through SetFieldValue rather than through a property.
                instance.SetFieldValue<string>("Title", "Title Spyder 2");

                context.SaveChanges();


                // Only Spyder is queried, so the Spyder2 row is not printed, and the two Spyder
                // rows added after seeding never set Title.
                foreach (var item in context.GetAll("Forum.Data.Model.Spyder").Cast<DataItem>())
                {
                    Console.WriteLine("{0} created by {1}, modified by {2}", item.FieldValue<string>("Title"), item.CreatedBy, item.ModifiedBy);
                }
            }
        }

        private static void SeedDatabase(ForumFluentModel context)
        {
            // Each pass adds one row titled Title0 through Title9, and the single SaveChanges
            // after the loop commits all ten.
            for (int i = 0; i < 10; i++)
            {
                var dataItem = context.CreateInstance("Forum.Data.Model.Spyder");

                context.Add(dataItem);

                dataItem.SetFieldValue("createdAt", DateTime.UtcNow);
                dataItem.SetFieldValue("createdBy", "Admin");
                dataItem.SetFieldValue("modifiedAt", DateTime.UtcNow);
                dataItem.SetFieldValue("modifiedBy", "Admin");
                dataItem.SetFieldValue("Title", "Title" + i);
            }

            context.SaveChanges();
        }
    }
}
