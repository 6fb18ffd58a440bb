// Stand-in for TextTools, an outside text library that mncg.cs, PrintLesson.cs and PrintWeekly.cs
// import; nothing in it is used, so the namespace is all that stands here.
namespace TextTools
{
}
