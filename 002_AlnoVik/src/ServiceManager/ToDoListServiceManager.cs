using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public static class ToDoListServiceManager
    {
        /// <summary>
        /// The action string is passed unchanged to the to-do list service.
        /// </summary>
        public async static Task<MvvM.Models.ToDoList> ReadAllToDoList(string action)
        {
            return await ToDoListService.ReadToDoList(action);
        }
    }
}
