/*
 * Describes an eraser by Guid and title, plus a list of data categories, each carrying its own
 * Guid, title and default retention period in days.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.RawDataEraser.V2 {
    public class EraserDescription {

        public Guid Guid {
            get;
            set;
        }

        public string Title {
            get;
            set;
        }

        /// <summary>
        /// No initialiser is given, so this list is null until a caller assigns it.
        /// </summary>
        public List<DataCategoryDescription> DataCategories {
            get;
            set;
        }
    }

	public class DataCategoryDescription {

        public Guid Guid {
            get;
            set;
        }

        public string Title {
            get;
            set;
        }

        public int DefaultRetentionPeriodInDays {
            get;
            set;
        }
    }
}
