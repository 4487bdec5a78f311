/*
 * Declares the engine contract that the wrapper's Workspace holds in its Sdk property, plus one
 * delegate type per engine event. Callers subscribe to the four events, look entities up by type
 * or by Guid, and read or replace the transaction, report and action managers and three integer
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;

using Genetec.Sdk.Queries;

using Lorvolin.FMGenetec.Sdk.Entities;
using WForm = System.Windows.Forms;
using SDrawing = System.Drawing;

namespace Lorvolin.FMGenetec.Sdk
{
    public delegate void EventReceivedHandler(object sender, EventReceivedEventArgs e);
    public delegate void LoggedOnEventHandler(object sender, LoggedOnEventArgs e);
    public delegate void LoggedOffEventHandler(object sender, LoggedOffEventArgs e);
    public delegate void EntityInvalidatedEventHandler(object sender, EntityInvalidatedEventArgs e);

    public interface IEngine
    {
        event EventReceivedHandler EventReceived;
        event LoggedOnEventHandler LoggedOn;
        event LoggedOffEventHandler LoggedOff;
        event EntityInvalidatedEventHandler EntityInvalidated;

        /// <summary>
        /// The type overload returns a list because one type can match many entities, while the
        /// Guid overload returns a single entity.
        /// </summary>
        List<Entities.Entity> GetEntity(Entities.EntityType cnf);
        Entities.Entity GetEntity(System.Guid id);

        TransactionManager TransactionManager
        {
            get;
            set;
        }

        ReportManager ReportManager
        {
            get;
            set;
        }

        ActionManager ActionManager
        {
            get;
            set;
        }

        /// <summary>
        /// These are plain ints, and this contract sets no range for them.
        /// </summary>
        int LangType
        {
            get;
            set;
        }
        
        int DayType
        {
            get;
            set;
        }

        int TimeType
        {
            get;
            set;
        }
    }

}
