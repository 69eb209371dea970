/*
 * Walks through saving a student who has one grade. The constructor opens a SQLite file
 * connection, wraps it in a Database, and passes that and a user name to a StudentFactory. It then
 * calls Save on a filled-in Student before closing the connection. Student and Grade are business
 * objects whose setters raise change notifications only when the value differs, and whose
 * constructors register save-time validation rules. StudentFactory maps each type to a table
 * through ObjectTableMapping, and the Table and Schema subclasses describe the same two tables in
 * the DbSchema model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using EvriRio.Api.BusinessLayer;
using EvriRio.Api.BusinessLayer.Validation;
using EvriRio.Api.DatabaseLayer;
using EvriRio.Api.DatabaseLayer.DbSchema;

namespace EvriRio.Api {
	// The sample uses the Api schema classes, not EvriRio.Table/Field/Index/FieldType.
	using Table = EvriRio.Api.DatabaseLayer.DbSchema.Table;
	using Field = EvriRio.Api.DatabaseLayer.DbSchema.Field;
	using Index = EvriRio.Api.DatabaseLayer.DbSchema.Index;
	using FieldType = EvriRio.Api.DatabaseLayer.DbSchema.FieldType;

	internal class SampleUsage {
		public SampleUsage() {
			SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Temp\\temp.db");
			connection.Open();

			// The Database needs an open connection, so the connection is opened first and stays
			// open until Save returns.
			StudentFactory sectorFactory = new StudentFactory(new Database(connection), "demo_user");

			Student d = new Student();
			d.StudentNo = "A-123";
			d.FirstName = "Harry";
			d.LastName = "Potter";

			Grade c = new Grade();
			// Copies the student's key into the grade, so the grade's two-part key (StudentNo,
			// LessonNo) in GradeMapping carries its owner's number, A-123.
			c.StudentNo = d.StudentNo;
			c.LessonNo = "Flying";
			c.GradeNum = 99;
			// Adding to Grades raises CollectionChanged, which the Student turns into a change
			// notification for Grades.
			d.Grades.Add(c);

			sectorFactory.Save(d);

			connection.Close();
		}

		#region Dependencies

		private class Student : BusinessObject {
			public static readonly string StudentNoPropertyName = "StudentNo";
			public static readonly string FirstNamePropertyName = "FirstName";
			public static readonly string LastNamePropertyName = "LastName";
			public static readonly string GradesPropertyName = "Grades";

			private string studentNo;
			private string firstName;
			private string lastName;
			private BusinessObjectList<Grade> grades;

			public Student() {
				// Starts with the first 8 characters of a new GUID string, for example 3f2a9c1e.
				// That length fits the 4 to 8 character LengthRule registered below.
				StudentNo = Guid.NewGuid().ToString().Substring(0, 8);
				FirstName = string.Empty;
				LastName = string.Empty;

				grades = new BusinessObjectList<Grade>();
				// With both events subscribed, adding or removing a grade, or editing a property
				// of one, raises a Grades change on the student.
				grades.CollectionChanged += grades_CollectionChanged;
				grades.ItemPropertyChanged += grades_ItemPropertyChanged;

				// Every rule is tied to ValidationScenario.Save, so these rules concern saving
				// rather than each property assignment.
				ValidationRules.Add(new LengthRule(ValidationScenario.Save, StudentNoPropertyName, 4, 8));
				ValidationRules.Add(new NonEmptyRule(ValidationScenario.Save, FirstNamePropertyName));
				ValidationRules.Add(new NonEmptyRule(ValidationScenario.Save, LastNamePropertyName));
			}

			public override string GetCaption() {
				return LastName + ", " + FirstName;
			}

			[Description("Αρ. Μητρώου")]
			public string StudentNo {
				get { return studentNo; }

				set {
					// Because of this inequality check, assigning the value the property already
					// holds raises no notification.
					if (value != studentNo) {
						studentNo = value;
						onPropertyChanged(StudentNoPropertyName);
					}
				}
			}

			[Description("Ονομα")]
			public string FirstName {
				get { return firstName; }

				set {
					if (value != firstName) {
						firstName = value;
						onPropertyChanged(FirstNamePropertyName);
					}
				}
			}

			[Description("Επώνυμο")]
			public string LastName {
				get { return lastName; }

				set {
					if (value != lastName) {
						lastName = value;
						onPropertyChanged(LastNamePropertyName);
					}
				}
			}

			[Description("Βαθμοί")]
			public IList<Grade> Grades {
				get { return grades; }
			}

			private void grades_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
				onPropertyChanged(GradesPropertyName);
			}

			private void grades_ItemPropertyChanged(BusinessObjectList<Grade> sender, Grade item, int index, string propertyName) {
				onPropertyChanged(GradesPropertyName);
			}
		}

		private class Grade : BusinessObject {
			public static readonly string StudentNoPropertyName = "StudentNo";
			public static readonly string LessonNoPropertyName = "LessonNo";
			public static readonly string GradePropertyName = "GradeNum";

			private string studentNo;
			private string lessonNo;
			private decimal gradeNum;
			private Student student;

			public Grade() {
				StudentNo = string.Empty;
				LessonNo = string.Empty;
				// gradeNum already defaults to 0, so this assignment fails the inequality check
				// and raises nothing. The two string defaults above do notify, since they change
				// from null to empty.
				GradeNum = 0;

				ValidationRules.Add(new NonEmptyRule(ValidationScenario.Save, StudentNoPropertyName));
				ValidationRules.Add(new NonEmptyRule(ValidationScenario.Save, LessonNoPropertyName));
				// GradeNum must stay between 0 and 100 when saved; the sample's 99 lies in that
				// range.
				ValidationRules.Add(new NumRangeRule(ValidationScenario.Save, GradePropertyName, 0, 100));
			}

			public override string GetCaption() {
				return StudentNo + ", " + LessonNo;
			}

			[Description("Αρ. Μαθητή")]
			public string StudentNo {
				get { return studentNo; }

				set {
					if (value != studentNo) {
						studentNo = value;
						onPropertyChanged(StudentNoPropertyName);
					}
				}
			}

			[Description("Κωδ. Μαθήματος")]
			public string LessonNo {
				get { return lessonNo; }

				set {
					if (value != lessonNo) {
						lessonNo = value;
						onPropertyChanged(LessonNoPropertyName);
					}
				}
			}

			[Description("Βαθμός")]
			public decimal GradeNum {
				get { return gradeNum; }

				set {
					if (value != gradeNum) {
						gradeNum = value;
						onPropertyChanged(GradePropertyName);
					}
				}
			}

			[Description("Μαθητής")]
			public Student Student {
				get { return lazyLoadStudent(); }
			}

			private Student lazyLoadStudent() {
				return student;
			}
		}

		private class StudentFactory : BusinessObjectFactory<Student> {
			private StudentMapping studentsMapping = new StudentMapping();
			private GradeMapping gradeMapping = new GradeMapping();

			public StudentFactory(Database database, string username)
				: base(database, username) {
				// Sets the inherited primaryMapping field to the students mapping, whose table is
				// students and whose key is StudentNo.
				primaryMapping = studentsMapping;
			}

			protected override void onAfterCreate(Student obj) {
				// Empties the Grades list of each Student passed to this hook after creation.
				obj.Grades.Clear();
			}

			protected override void onAfterLoad(Student obj) {
			}

			protected override void onAfterInsert(Student obj) {
			}

			protected override void onAfterUpdate(Student obj) {
			}

			protected override void onAfterDelete(Student obj) {
			}

			private class StudentMapping : ObjectTableMapping {
				public StudentMapping() {
					TableName = "students";
					PrimaryKeyPropertiesNames = new string[] { Student.StudentNoPropertyName };
					// The property-to-column mappings are produced by getDefaultPropertiesMappings
					// from the Student type.
					propertiesMappings = getDefaultPropertiesMappings(typeof(Student));
				}
			}

			private class GradeMapping : ObjectTableMapping {
				public GradeMapping() {
					TableName = "grades";
					PrimaryKeyPropertiesNames = new string[] { Grade.StudentNoPropertyName, Grade.LessonNoPropertyName };
					propertiesMappings = getDefaultPropertiesMappings(typeof(Grade));
				}

				/// <summary>
				/// Builds a criteria for one student's grades using a positional ? placeholder and
				/// an unnamed parameter carrying the student number, for example A-123.
				/// </summary>
				public DbCriteria GetCriteriaForStudent(Student student) {
					DbCriteria criteria = new DbCriteria();
					criteria.WhereConditions.Add("student_no = ?");
					criteria.Parameters.Add(new DbCriteria.Parameter(student.StudentNo));
					return criteria;
				}
			}
		}

		private class StudentsTable : Table {
			public StudentsTable() {
				Name = "students";
				Caption = "Μαθητές";
				Fields.Add(new Field("student_no", "Αρ. μητρώου", FieldType.String, 12));
				Fields.Add(new Field("first_name", "Ονομα", FieldType.String, 20));
				Fields.Add(new Field("last_name", "Επώνυμο", FieldType.String, 20));
				// student_no alone forms the primary key pk, as StudentMapping uses a single key
				// property.
				Indexes.Add(new Index("pk", "Κλειδί", new string[] { "student_no" }, true));
			}
		}

		private class GradesTable : Table {
			public GradesTable() {
				Name = "grades";
				Caption = "Βαθμοί";
				Fields.Add(new Field("student_no", "Αρ. μαθητή", FieldType.String, 12));
				Fields.Add(new Field("lesson_no", "Κωδ. Μαθήματος", FieldType.String, 20));
				// Per Field.Length, the 5 counts digits before the decimals, so with 2 decimals
				// values up to 99999.99 fit, which covers grades of 0 to 100.
				Fields.Add(new Field("grade", "Βαθμός", FieldType.Decimal, 5, 2));
				// The two-column primary key matches the two key properties in GradeMapping.
				Indexes.Add(new Index("pk", "Κλειδί", new string[] { "student_no", "lesson_no" }, true));
			}
		}

		private class SchoolSchema : Schema {
			public SchoolSchema() {
				Name = "school";
				Caption = "Βάση Σχολείου";
				// version is the protected field behind Schema's read-only Version, so a subclass
				// can set it only this way.
				version = 1;
				Tables.Add(new StudentsTable());
				Tables.Add(new GradesTable());
			}
		}

		#endregion
	}
}
