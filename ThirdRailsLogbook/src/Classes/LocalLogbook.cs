using System;
using System.Collections.Generic;
using System.Linq;
using ThirdRailsCore.Classes;

namespace ThirdRailsLogbook.Classes
{
    /// <summary>
    /// Locally stored activity logbook
    /// </summary>
    public class LocalLogbook
    {
        private readonly string _activityCollection = "activities";
        private string _fileName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public LocalLogbook(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Get activity count
        /// </summary>
        public string ActivityCount
        {
            get
            {
                // Every member opens and closes its own database connection, so no handle is held
                // between calls.
                using (LiteDB.LiteDatabase db = new LiteDB.LiteDatabase(_fileName))
                {
                    var activities = db.GetCollection<Activity>(_activityCollection);
                    return activities.Count().ToString();
                }
            }
        }

        /// <summary>
        /// Add activity.
        /// Insert is used because the Id can't replicated at server level.
        /// </summary>
        public Activity AddActivity(Activity activity)
        {
            // Insert to keep the same active Id; null when the insert fails, such as for a duplicate
            // id, so the activity is never returned as if stored.
            return Insert(activity) ? activity : null;
        }

        /// <summary>
        /// Register SPAD
        /// </summary>
        public Activity RegisterSPAD(int activityId, string userName)
        {
            var activity = GetActivityById<Activity>(activityId);
            if (activity != null)
            {
                // Each user can report a SPAD only once per activity; a repeat report leaves the
                // record unchanged.
                if (!activity.Spads.Contains(userName))
                {
                    activity.Spads.Add(userName);
                    Update(activity);
                }
            }

            return activity;
        }

        /// <summary>
        /// Post comment
        /// </summary>
        public Activity PostComment(int activityId, string userName, string text)
        {
            // A missing activity gives null and no comment is stored.
            var activity = GetActivityById<Activity>(activityId);
            if (activity != null)
            {
                Comment comment = new Comment();
                comment.Date = System.DateTime.Now;
                comment.User = userName;
                comment.Text = text;
                // Each comment gets its own 32-character hex id without dashes.
                comment.Guid = System.Guid.NewGuid().ToString("N");

                activity.Comments.Add(comment);
                Update(activity);
            }

            return activity;
        }

        /// <summary>
        /// Get SPADs
        /// </summary>
        public List<string> GetSPADs(int activityId)
        {
            // Reads into the lighter class so only the lists are filled; an unknown id gives an
            // empty list, not null.
            var activity = GetActivityById<ActivitySocial>(activityId);
            if (activity != null)
            {
                return activity.Spads;
            }

            return new List<string>();
        }


        /// <summary>
        /// Get comments
        /// </summary>
        public List<Comment> GetComments(int activityId)
        {
            var activity = GetActivityById<ActivitySocial>(activityId);
            if (activity != null)
            {
                return activity.Comments;
            }

            return new List<Comment>();
        }


        /// <summary>
        /// Add new.
        /// </summary>
        public bool Insert(Activity activity)
        {
            bool result = true;

            // Open database (or create if doesn't exist)
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                try
                {
                    var activities = db.GetCollection<Activity>(_activityCollection);
                    activities.Insert(activity);
                }
                catch (Exception)
                {
                    // Any failure, such as a duplicate id, gives false instead of an exception.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Update
        /// </summary>
        public bool Update(Activity activity)
        {
            // Open database (or create if doesn't exist)
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                // Returns false when no stored activity has this Id.
                return activities.Update(activity);
            }
        }

        /// <summary>
        /// Update or Insert.
        /// </summary>
        public bool UpSert(Activity activity)
        {
            // Open database (or create if doesn't exist)
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                return activities.Upsert(activity);
            }
        }

        /// <summary>
        /// Get info
        /// </summary>
        public object GetInfo()
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                return db.GetCollection("$database").FindAll().First();
            }
        }

        /// <summary>
        /// Force database to shrink and reclaim allocated unused space
        /// </summary>
        public void Shrink()
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                db.Rebuild();
            }
        }

        /// <summary>
        /// Delete activity
        /// </summary>
        public bool Delete(Activity activity)
        {
            // Open database (or create if doesn't exist)
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                return activities.Delete(activity.Id);
            }
        }

        /// <summary>
        /// Get all activities
        /// </summary>
        public List<T> GetAllActivities<T>()
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                return activities.FindAll().ToList();
            }
        }

        /// <summary>
        /// Get activities by page.
        /// </summary>
        public List<Activity> GetActivities(int skip, int take, string driver = "")
        {
            List<Activity> result;
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                activities.EnsureIndex("Date");

                if (string.IsNullOrEmpty(driver))
                {
                    // Get activities.
                    result = activities.Find(LiteDB.Query.All("Date", LiteDB.Query.Descending), skip, take).ToList();
                }
                else
                {
                    LiteDB.Query query = LiteDB.Query.All("Date", LiteDB.Query.Descending);
                    query.Where.Add(LiteDB.Query.EQ("Driver", driver));
                    activities.EnsureIndex("Driver");
                    // The query sorts all of the driver's activities by date before skip and take,
                    // so the pages follow one another in date order.
                    result = activities.Find(query, skip, take).OrderByDescending(n => n.Date).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Get following drivers activities
        /// </summary>
        public List<Activity> GetFollowingActivities(int skip, int take, List<string> following)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                activities.EnsureIndex("Date");
                activities.EnsureIndex("Driver");

                List<LiteDB.BsonExpression> driversQuery = new List<LiteDB.BsonExpression>();
                foreach (string driver in following)
                {
                    driversQuery.Add(LiteDB.Query.EQ("Driver", driver));
                }

                // No followed drivers means no query is built and an empty list comes back.
                if (driversQuery.Count == 0)
                {
                    return new List<Activity>();
                }

                LiteDB.BsonExpression q;
                // Or needs more than one query, so a single driver query is used directly.
                if (driversQuery.Count > 1)
                {
                    q = LiteDB.Query.Or(driversQuery.ToArray());
                }
                else
                {
                    q = driversQuery[0];
                }

                LiteDB.Query query = LiteDB.Query.All("Date", LiteDB.Query.Descending);
                query.Where.Add(q);
                return activities.Find(query, skip, take).OrderByDescending(n => n.Date).ToList();
            }
        }

        /// <summary>
        /// Get activities by driver
        /// </summary>
        public List<T> GetActivitiesByDriver<T>(string driver)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                activities.EnsureIndex("Driver");
                // All matching entries are returned, with no paging limit.
                return activities.Find(LiteDB.Query.EQ("Driver", driver), 0, int.MaxValue).ToList();
            }
        }


        /// <summary>
        /// Get activities by route
        /// </summary>
        public List<T> GetActivitiesByRoute<T>(string route)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                activities.EnsureIndex("Route");
                return activities.Find(LiteDB.Query.EQ("Route", route), 0, int.MaxValue).ToList();
            }
        }

        /// <summary>
        /// Get activity by guid
        /// </summary>
        public Activity GetActivityByGuid(string guid)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<Activity>(_activityCollection);
                activities.EnsureIndex("Guid");
                var result = activities.Find(LiteDB.Query.EQ("Guid", guid), 0, int.MaxValue);
                // Only the first match is returned if several activities share a Guid.
                if (result.Count() > 0)
                {
                    return result.First();
                }

                return null;
            }
        }

        /// <summary>
        /// Get activity by id
        /// </summary>
        public T GetActivityById<T>(int id)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                return activities.FindById(id);
            }
        }

        /// <summary>
        /// Get activities by year
        /// </summary>
        public List<T> GetActivitiesByYear<T>(int year)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                activities.EnsureIndex("Date");

                // Get activities.
                DateTime startDate = new DateTime(year, 1, 1);
                // The end time is the last tick of the year, so the whole year is held.
                DateTime endDate = startDate.AddYears(1).AddTicks(-1);

                var results = activities.Find(LiteDB.Query.Between("Date", startDate, endDate), 0, int.MaxValue);

                return results.ToList();
            }
        }

        /// <summary>
        /// Get activities by week
        /// </summary>
        public List<T> GetThisWeekActivities<T>()
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var activities = db.GetCollection<T>(_activityCollection);
                activities.EnsureIndex("Date");

                // Get activities.
                DateTime now = System.DateTime.Now;
                // A rolling seven days back from now, not the calendar week; entries exactly at
                // that instant are excluded by GT.
                DateTime endDate = now.AddDays(-7);

                var results = activities.Find(LiteDB.Query.GT("Date", endDate), 0, int.MaxValue);

                return results.ToList();
            }
        }
    }
}
