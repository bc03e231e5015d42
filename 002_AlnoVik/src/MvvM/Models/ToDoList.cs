using System;
using GalaSoft.MvvmLight;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// To-do entry; it derives from ViewModelBase, though none of its properties raise change
    /// notifications.
    /// </summary>
    public class ToDoList : ViewModelBase
    {
        /// <summary>
        /// Todolist of entity
        /// </summary>
        /// <value></value>
        public string MyToDoList { get; set; }
        /// <summary>
        /// Record Action of entity
        /// </summary>
        /// <value></value>
        public string Action { get; set; }
        /// <summary>
        /// Query String of entity
        /// </summary>
        /// <value></value>
        public string query { get; set; }
        /// <summary>
        /// Order line
        /// </summary>
        /// <value></value>
        public int ORDERLine { get; set; }

        public string Type { get; set; }
    }
}
