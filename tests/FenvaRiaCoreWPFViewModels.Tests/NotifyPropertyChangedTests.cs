/*
 * Tests the NotifyPropertyChanged base class through a small Person subclass that exposes its
 * protected SetProperty and RaisePropertyChanged. Person stores each SetProperty result in
 * Changed, and Listen collects raised property names in order. The tests check that a new value is
 * written before the event is raised, and that an equal value is neither written nor raised. They
 * also check how null and non-member selectors fail: RaisePropertyChanged parses its selector only
 * once a handler is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using FenvaRia.Core.WPF.ViewModels;
using Xunit;

namespace FenvaRia.Core.WPF.ViewModels.Tests
{
    public class NotifyPropertyChangedTests
    {
        /// <summary>
        /// Compute is a static method call, so a selector on it names no property.
        /// </summary>
        private class Person : NotifyPropertyChanged
        {
            private string mName;
            private int mAge;

            public bool Changed { get; private set; }

            public string Name
            {
                get { return mName; }
                set { Changed = SetProperty(ref mName, value); }
            }

            public int Age
            {
                get { return mAge; }
                set { Changed = SetProperty(() => Age, ref mAge, value); }
            }

            public bool Set<TValue>(Expression<Func<TValue>> propertySelector, ref TValue currentValue, TValue newValue)
            {
                return SetProperty(propertySelector, ref currentValue, newValue);
            }

            public void Raise<TValue>(Expression<Func<TValue>> propertySelector)
            {
                RaisePropertyChanged(propertySelector);
            }

            public static int Compute()
            {
                return 1;
            }
        }

        private static List<string> Listen(Person person)
        {
            var names = new List<string>();
            person.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void SetPropertyRaisesTheCallerOrSelectedNameAfterWritingTheField()
        {
            var person = new Person();
            var seen = new List<string>();
            // The handler reads the property while the event is raised, so each entry shows
            // whether the field already held the new value.
            person.PropertyChanged += (s, e) => seen.Add(e.PropertyName + "=" + (e.PropertyName == "Name" ? person.Name : person.Age.ToString()));

            person.Name = "Ann";
            Assert.True(person.Changed);
            person.Age = 30;
            Assert.True(person.Changed);

            Assert.Equal(new[] { "Name=Ann", "Age=30" }, seen);
        }

        [Fact]
        public void SetPropertyWithAnEqualValueWritesNothingAndRaisesNothing()
        {
            var person = new Person { Age = 30 };
            var names = Listen(person);

            person.Name = null;
            Assert.False(person.Changed);
            person.Age = 30;
            Assert.False(person.Changed);

            // new string makes two distinct instances with equal text; Assert.Same then proves the
            // second assignment did not replace the first reference.
            string first = new string('a', 1);
            person.Name = first;
            person.Name = new string('a', 1);
            Assert.False(person.Changed);
            Assert.Same(first, person.Name);

            // Only the change from null to "a" raises; Age was set to 30 before Listen attached
            // its handler.
            Assert.Equal(new[] { "Name" }, names);
        }

        [Fact]
        public void RaisePropertyChangedWithASelectorRaisesTheMemberName()
        {
            var person = new Person();
            var names = Listen(person);

            person.Raise(() => person.Name);

            Assert.Equal(new[] { "Name" }, names);
        }

        [Fact]
        public void NullOrNonMemberSelectorsThrow()
        {
            var person = new Person();
            int field = 0;

            Assert.Throws<ArgumentNullException>(() => person.Set(null, ref field, 1));
            // SetProperty parses its selector even without listeners.
            Assert.Throws<ArgumentException>(() => person.Set(() => Person.Compute(), ref field, 1));
            // The failed call left the field at 0, so the selector is checked before the write.
            Assert.Equal(0, field);

            Assert.Throws<ArgumentNullException>(() => person.Raise<int>(null));
            // Without listeners a non-member selector is not parsed.
            person.Raise(() => Person.Compute());

            // Attaching a handler is what makes the next Raise calls parse their selectors; the
            // returned list is not needed.
            Listen(person);
            Assert.Throws<ArgumentException>(() => person.Raise(() => Person.Compute()));
            Assert.Throws<ArgumentException>(() => person.Raise(() => 5));
        }
    }
}
