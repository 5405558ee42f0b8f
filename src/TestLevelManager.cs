/*
 * Empty test case for LevelManager that defines no tests.
 */
using SharpUnit;
public class TestLevelManager : TestCase
{
}
