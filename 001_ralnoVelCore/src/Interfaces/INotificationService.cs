/*
 * Schedules or cancels a notification given its title, message, large icon, time and id.
 */
using System;

namespace ralnoVel.Core.Interfaces
{
    public interface INotificationService
    {
        void ScheduleNotification(string title, string message, string largeIcon, DateTime when, int id);
        void CancelNotification(string title, string message, string largeIcon, DateTime when, int id);
    }
}
